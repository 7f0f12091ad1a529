// Rewritten from its callers: a skill icon cell with level, lock and selection.
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// One skill icon with its level ("Lv.3"), lock and selection marks. An empty cell shows no
    /// icon and ignores taps.
    /// </summary>
    public class SkillIconCellController : SelririxMonoBehaviour
    {
        public Image iconImage;
        public Text levelText;
        public GameObject lockObject;
        public GameObject selectedObject;

        private UserSkill userSkill;
        private int level;
        private bool showLevelText;

        public event Action<SkillIconCellController> onTap = delegate { };

        /// <summary>
        /// Off by default; SetLevel turns it on.
        /// </summary>
        public bool ShowLevelText
        {
            get
            {
                return showLevelText;
            }
            set
            {
                showLevelText = value;
                UpdateLevelText();
            }
        }

        private void Awake()
        {
            this.Reset();
        }

        /// <summary>
        /// Takes the skill's level and lock state; a locked skill is greyed out.
        /// </summary>
        public void SetSkill(UserSkill userSkill)
        {
            this.userSkill = userSkill;
            iconImage.overrideSprite = BattleResourceManager.Instance.LoadSkillIcon(userSkill);
            iconImage.enabled = true;
            this.level = userSkill.level;
            this.SetLocked(userSkill.IsLocked());
            UpdateLevelText();
        }

        public void SetLevel(int level)
        {
            this.level = level;
            this.ShowLevelText = true;
        }

        public void SetLocked(bool locked)
        {
            lockObject.SetActive(locked);
            iconImage.color = locked ? new Color(Color.gray.r, Color.gray.g, Color.gray.b, 1f) : Color.white;
        }

        public void SetSelected(bool selected)
        {
            selectedObject.SetActive(selected);
        }

        public void Reset()
        {
            this.userSkill = null;
            iconImage.overrideSprite = null;
            iconImage.enabled = false;
            this.level = 0;
            this.ShowLevelText = false;
            this.SetLocked(false);
            this.SetSelected(false);
        }

        public void OnTap()
        {
            if (this.userSkill != null)
            {
                onTap(this);
            }
        }

        private void UpdateLevelText()
        {
            levelText.text = string.Format("Lv.{0}", level);
            levelText.enabled = showLevelText && userSkill != null;
        }
    }
}
