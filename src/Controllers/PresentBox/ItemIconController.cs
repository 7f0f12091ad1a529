/*
 * Sets the icon for a reward item from its kind and a value: fixed sprites for gold, stones and
 * points, and sprites looked up by value from resource managers for gacha tickets, monsters, area
 * keys and currency items. Food is drawn by a separate FoodCellController instead. The
 * three-argument overload adds a plus badge for monsters; the two-argument one always hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.PresentBox
{
    public class ItemIconController : SelririxMonoBehaviour
    {
        public Sprite goldSprite;
        public Sprite stoneSprite;
        public Sprite gachaTicketSprite;
        public Sprite gachaPointSprite;
        public Sprite questPointSprite;
        public Sprite areaKeySprite;

        public Image iconImage;

        public Text monsterTotalPlusText;

        public FoodCellController foodCellController;

        public void InitializeIcon(Item.Kind itemKind, long value)
        {
            // Cleared first so a reused icon does not keep the previous sprite; for Food it stays
            // null, since that case sets no sprite.
            iconImage.overrideSprite = null;
            // For the looked-up kinds, value is passed on to pick the sprite; for Gold, Stone and
            // the point kinds it is ignored.
            switch (itemKind)
            {
                case Item.Kind.Gold:
                    iconImage.overrideSprite = goldSprite;
                    break;
                case Item.Kind.Stone:
                    iconImage.overrideSprite = stoneSprite;
                    break;
                case Item.Kind.GachaTicket:
                    iconImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadGachaTicket(value);
                    break;
                case Item.Kind.GachaPoint:
                    iconImage.overrideSprite = gachaPointSprite;
                    break;
                case Item.Kind.QuestPoint:
                    iconImage.overrideSprite = questPointSprite;
                    break;
                case Item.Kind.Monster:
                    iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(value);
                    break;
                case Item.Kind.AreaKey:
                    iconImage.overrideSprite = SceneSelririxMonoBehaviour<SystemImageResourceManager>.Instance.ReadAreaKey(value);
                    break;
                case Item.Kind.CurrencyItem:
                    iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<CurrencyItemResourceManager>.Instance.ReadIconImage(value);
                    break;
                case Item.Kind.Food:
                    foodCellController.Initialize(value);
                    break;
                default:
                    // Any kind not listed here throws instead of showing an icon.
                    throw new System.InvalidOperationException();
            }

            ShowMonsterTotalPlus(false);
        }

        public void InitializeIcon(Item.Kind itemKind, long value, int monsterTotalPlus)
        {
            InitializeIcon(itemKind, value);
            // The badge shows only for a Monster with a positive total: a Monster with 3 gets it,
            // while a Monster with 0 or a Gold item with 3 does not.
            if (itemKind == Item.Kind.Monster && monsterTotalPlus > 0)
            {
                ShowMonsterTotalPlus(true);
                SetMonsterTotalPlus(monsterTotalPlus);
            }
            else
            {
                ShowMonsterTotalPlus(false);
            }
        }

        private void ShowMonsterTotalPlus(bool yes)
        {
            // The badge text is optional on the prefab; when it is unassigned, both badge methods
            // do nothing.
            if (monsterTotalPlusText != null)
            {
                monsterTotalPlusText.gameObject.SetActive(yes);
            }
        }

        private void SetMonsterTotalPlus(int monsterTotalPlus)
        {
            if (monsterTotalPlusText != null)
            {
                monsterTotalPlusText.text = "+{0}".Formats(monsterTotalPlus);
            }
        }
    }
}
