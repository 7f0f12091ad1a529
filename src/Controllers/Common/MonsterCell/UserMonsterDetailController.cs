/*
 * Fills an overlay window with one monster's details, all read from the WrappedUserMonster passed
 * to SetMonster. These details are rarity, battle image, element icon, name, race, level, four
 * stats and up to four skill panels. The displayType field must be set before SetMonster runs,
 * because it decides whether the level reads as current over max or as max alone. Each skill panel
 * is shown or hidden depending on whether the monster's definition has that skill, and each shown
 * panel is initialized with a UserSkill built from the user's monster. Closing raises
 * onCloseListener and then runs the window's Close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class UserMonsterDetailController : OverlayWindowContentController
    {
        public RarityInfoController rarityInfoController;
        public Image mainVisualImage;
        public Image elementIconImage;
        public Text nameText;
        public Text kindText;
        public Text levelLabelText;
        public Text levelText;
        public Text lifePointText;
        public Text attackPowerText;
        public Text curePowerText;
        public Text speedText;
        /// <summary>
        /// The main image gets this tint when the monster counts as owned in either the album or
        /// the user's monsters; selectDisableColor is used otherwise.
        /// </summary>
        public Color selectEnableColor;
        public Color selectDisableColor;
        public UserMonsterSkillDetailController leaderSkillDetailController;
        public UserMonsterSkillDetailController skill1DetailController;
        public UserMonsterSkillDetailController skill2DetailController;
        public UserMonsterSkillDetailController skill3DetailController;

        /// <summary>
        /// Written only by SetMonster; it holds the monster from the most recent call.
        /// </summary>
        private WrappedUserMonster wrappedUserMonster;
        /// <summary>
        /// Starts with an empty delegate so OnCloseButton can invoke it without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action onCloseListener = delegate { };

        /// <summary>
        /// Read only inside SetMonster, so changing it afterwards has no visible effect until
        /// SetMonster runs again.
        /// </summary>
        public DisplayType displayType;

        public enum DisplayType
        {
            CurrentLevel,
            MaxLevel,
        }

        public void SetMonster(WrappedUserMonster wrappedUserMonster)
        {
            this.wrappedUserMonster = wrappedUserMonster;

            rarityInfoController.Rarity = this.wrappedUserMonster.Monster.rarity;
            rarityInfoController.Visibility = true;
            mainVisualImage.overrideSprite = MonsterResourceManager.Instance.ReadBattleImage(this.wrappedUserMonster.Monster.GetBattleImageId());

            var albumMonsterDao = new AlbumMonsterDao();
            var userMonsterDao = new UserMonsterDao();
            // Both tables are queried with the battle image id rather than a separate monster id;
            // if either reports ownership, the enable color is used.
            if (albumMonsterDao.IsOwnedByMonsterId(this.wrappedUserMonster.Monster.GetBattleImageId()) ||
                userMonsterDao.IsOwnedByMonsterId(this.wrappedUserMonster.Monster.GetBattleImageId()))
            {
                mainVisualImage.color = selectEnableColor;
            }
            else
            {
                mainVisualImage.color = selectDisableColor;
            }

            elementIconImage.overrideSprite = BattleResourceManager.Instance.LoadElementIcon(this.wrappedUserMonster.Element);
            nameText.text = this.wrappedUserMonster.Monster.name;
            kindText.text = this.wrappedUserMonster.Monster.race;
            if (this.displayType == DisplayType.CurrentLevel)
            {
                levelLabelText.text = "Lv.";
                // For example, current level 12 with max 50 shows "12/50" beside the "Lv." label.
                levelText.text = "{0}/{1}".Formats(this.wrappedUserMonster.GetCurrentLevel().level, this.wrappedUserMonster.GetMaxLevel());
            }
            else
            {
                levelLabelText.text = "MaxLv.";
                levelText.text = "{0}".Formats(this.wrappedUserMonster.GetMaxLevel());
            }
            lifePointText.text = "{0}".Formats(this.wrappedUserMonster.LifePoint);
            attackPowerText.text = "{0}".Formats(this.wrappedUserMonster.AttackPower);
            curePowerText.text = "{0}".Formats(this.wrappedUserMonster.CurePower);
            speedText.text = "{0}".Formats(this.wrappedUserMonster.Speed);

            // リーダースキル
            if (this.wrappedUserMonster.Monster.leaderSkill != null)
            {
                leaderSkillDetailController.gameObject.SetActive(true);
                // Passing true marks this as a leader skill, so the panel leaves out the
                // recast-turn line that the other three slots show.
                var userSkill = UserSkill.CreateForLeaderSkill(this.wrappedUserMonster.UserMonster).Get();
                leaderSkillDetailController.Initialize(userSkill, true);
            }
            else
            {
                leaderSkillDetailController.gameObject.SetActive(false);
            }

            // スキル1
            if (this.wrappedUserMonster.Monster.skill1 != null)
            {
                skill1DetailController.gameObject.SetActive(true);
                // The slot numbers 1 to 3 passed to CreateForSkill match the skill1 to skill3
                // fields checked in each branch.
                var userSkill = UserSkill.CreateForSkill(this.wrappedUserMonster.UserMonster, 1).Get();
                skill1DetailController.Initialize(userSkill);
            }
            else
            {
                skill1DetailController.gameObject.SetActive(false);
            }

            // スキル2
            if (this.wrappedUserMonster.Monster.skill2 != null)
            {
                skill2DetailController.gameObject.SetActive(true);
                var userSkill = UserSkill.CreateForSkill(this.wrappedUserMonster.UserMonster, 2).Get();
                skill2DetailController.Initialize(userSkill);
            }
            else
            {
                skill2DetailController.gameObject.SetActive(false);
            }

            // スキル3
            if (this.wrappedUserMonster.Monster.skill3 != null)
            {
                skill3DetailController.gameObject.SetActive(true);
                var userSkill = UserSkill.CreateForSkill(this.wrappedUserMonster.UserMonster, 3).Get();
                skill3DetailController.Initialize(userSkill);
            }
            else
            {
                skill3DetailController.gameObject.SetActive(false);
            }
        }

        public void OnCloseButton() {
            // Subscribers are notified before Close is called.
            onCloseListener();
            Close();
        }
    }
}
