/*
 * Icon slot for one chosen sacrifice, which SetEnable fills from a monster cell and SetDisable
 * empties. The stored cell controller is the only occupancy state, read through IsEnable and
 * GetMonsterCellController. Awake caches the level label's scene text so SetEnable can restore it
 * after SetDisable has blanked it.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterListSacrificeIconController : SelririxMonoBehaviour
    {
        public Image iconImage;
        public Text levelLabel;
        public Text levelText;

        private UserMonsterCellController monsterCellController;
        private string originalLevelLabelText;

        public bool IsEnable
        {
            get
            {
                return monsterCellController != null;
            }
        }

        /// <summary>
        /// The cache is filled only when the label exists; without it, SetEnable and SetDisable
        /// leave the label alone.
        /// </summary>
        private void Awake()
        {
            if (levelLabel != null)
            {
                originalLevelLabelText = levelLabel.text;
            }
        }

        public void SetLevelText(string text)
        {
            levelText.text = text;
        }

        public void SetEnable(UserMonsterCellController monsterCellController)
        {
            this.monsterCellController = monsterCellController;
            SetIconImageColorAlpha(1);
            this.iconImage.overrideSprite = monsterCellController.GetSprite();
            SetLevelText(string.Format("{0}", monsterCellController.WrappedUserMonster.UserMonster.level));
            if (levelLabel != null && originalLevelLabelText != null)
            {
                levelLabel.text = originalLevelLabelText;
            }
        }

        /// <summary>
        /// Hides the icon with zero alpha and a null override sprite; the level text falls back to
        /// "-" unless the caller passes other text.
        /// </summary>
        public void SetDisable(string levelText = "-")
        {
            this.monsterCellController = null;
            SetIconImageColorAlpha(0);
            this.iconImage.overrideSprite = null;
            SetLevelText(string.Format("{0}", levelText));
            if (levelLabel != null && originalLevelLabelText != null)
            {
                levelLabel.text = string.Empty;
            }
        }

        public UserMonsterCellController GetMonsterCellController()
        {
            return monsterCellController;
        }

        /// <summary>
        /// Changes only the alpha channel, keeping the image's red, green and blue.
        /// </summary>
        private void SetIconImageColorAlpha(float alpha)
        {
            var color = iconImage.color;
            color.a = alpha;
            iconImage.color = color;
        }
    }
}
