/*
 * Fills one mission result cell. Initialize stores the mission and writes its name, then sets the
 * reward count and picks the reward icon by item kind. For some kinds the icon is a sprite set on
 * the component; for others it is looked up in a resource manager by the reward item id. Food
 * rewards go to a dedicated food cell instead. An item kind with no case throws, so every reward
 * kind a mission can carry must be listed in the switch.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using System;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.BattleResult
{
    public class MissionResultController : SelririxMonoBehaviour
    {
        public Sprite goldSprite;
        public Sprite stoneSprite;
        public Sprite gachaTicketSprite;
        public Sprite gachaPointSprite;
        public Sprite questPointSprite;
        public Sprite areaKeySprite;

        public Image iconImage;
        public Text countText;
        public Text nameText;
        public GameObject countPanelObject;
        public FoodCellController foodCellController;

        private QuestMission mission;
        private bool initialized = false;
        
        public void Initialize(QuestMission mission)
        {
            this.mission = mission;

            InitializeMission();
            InitializeMissionReward();

            initialized = true;
        }

        private void InitializeMission()
        {
            nameText.text = mission.name;
        }

        private void InitializeMissionReward()
        {
            var amount = mission.reward.itemCount;
            // A single reward shows no number; the panel appears only from two items up. For
            // example, 3 gold shows "3", while 1 stone shows the icon alone.
            if (amount >= 2)
            {
                countPanelObject.SetActive(true);
                countText.text = string.Format("{0}", amount);
            }
            else
            {
                countPanelObject.SetActive(false);
            }

            InitializeMissionRewardIcon();
        }

        private void InitializeMissionRewardIcon()
        {
            // Cleared first so a reused cell never keeps the previous reward's icon. It also means
            // kinds that set no sprite, such as food, leave the image without an override.
            iconImage.overrideSprite = null;
            
            switch (mission.reward.ItemKind)
            {
                case Item.Kind.Gold:
                    iconImage.overrideSprite = goldSprite;
                break;

                case Item.Kind.Stone:
                    iconImage.overrideSprite = stoneSprite;

                break;

                case Item.Kind.GachaTicket:
                    // Ticket, monster, area key and currency icons differ per item, so they are
                    // looked up by itemId rather than taken from a fixed sprite.
                    iconImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadGachaTicket(mission.reward.itemId);
                break;

                case Item.Kind.GachaPoint:
                    iconImage.overrideSprite = gachaPointSprite;
                break;

                case Item.Kind.QuestPoint:
                    iconImage.overrideSprite = questPointSprite;
                break;

                case Item.Kind.Monster:
                    iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(mission.reward.itemId);
                    break;

                case Item.Kind.AreaKey:
                    iconImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadAreaKey(mission.reward.itemId);
                    break;

                case Item.Kind.CurrencyItem:
                    iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<CurrencyItemResourceManager>.Instance.ReadIconImage(mission.reward.itemId);
                    break;

                case Item.Kind.Food:
                    // Food is drawn by the food cell, and iconImage keeps no override.
                    foodCellController.Initialize(mission.reward.itemId);
                    break;

                default:
                    // An unlisted kind aborts initialization here, after the name and count have
                    // already been set.
                    throw new System.InvalidOperationException();
            }
        }

        public void Render()
        {
        }
    }

}
