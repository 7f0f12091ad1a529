// Rewritten from its callers: the skill level-up panel of the enhancement direction.
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
    /// <summary>
    /// Shows the skills whose level rose in one enhancement, each at its before level first, then
    /// raised to its after level one after another. Skills are compared by position.
    /// </summary>
    public class MonsterSkillLevelUpDirectionController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Instantiated once per raised skill; each copy must carry a SkillIconCellController,
        /// which Initialize fetches and sets up.
        /// </summary>
        public GameObject skillIconPrefab;
        public GameObject skillIconsParent;
        public Text skillLevelUpText;

        private BasicTweenPlayer tweenPlayer;
        /// <summary>
        /// beforeSkills, afterSkills and skillIcons are parallel: index i in each belongs to the
        /// same raised skill, and RenderCoroutine and UpdateText read all three by that shared
        /// index.
        /// </summary>
        private List<UserSkill> beforeSkills;
        private List<UserSkill> afterSkills;
        private List<SkillIconCellController> skillIcons;

        public void Initialize(
            WrappedUserMonster beforeUserMonster,
            WrappedUserMonster afterUserMonster)
        {
            // tweenPlayer is set only here, so FadeIn and FadeOut need Initialize to have run
            // first.
            this.tweenPlayer = GetComponentOrAddComponent<BasicTweenPlayer>();
            this.beforeSkills = new List<UserSkill>();
            this.afterSkills = new List<UserSkill>();
            this.skillIcons = new List<SkillIconCellController>();
            // Skills are paired by index, so the after monster needs at least as many skills as
            // the before one; only pairs whose level went up get an icon. Example: before levels
            // 2, 3, 1 and after levels 2, 4, 2 give icons for the second and third skills.
            for (int i = 0; i < beforeUserMonster.Skills.Count; i++)
            {
                UserSkill beforeSkill = beforeUserMonster.Skills[i];
                UserSkill afterSkill = afterUserMonster.Skills[i];
                if (beforeSkill.level < afterSkill.level)
                {
                    GameObject iconObject = Instantiate(skillIconPrefab) as GameObject;
                    skillIconsParent.AppendChild(iconObject, false);
                    SkillIconCellController skillIcon = iconObject.GetComponent<SkillIconCellController>();
                    skillIcon.SetSkill(beforeSkill);
                    skillIcon.SetLevel(beforeSkill.level);
                    this.beforeSkills.Add(beforeSkill);
                    this.afterSkills.Add(afterSkill);
                    this.skillIcons.Add(skillIcon);
                }
            }
            // With 0 raised, every line shows only its before level, matching the icons as first
            // set.
            UpdateText(0);
        }

        public void Render(Action onFinish)
        {
            // The coroutine runs on this component, so the object must be active when Render is
            // called, as FadeIn makes it.
            StartCoroutine(RenderCoroutine(onFinish));
        }

        private IEnumerator RenderCoroutine(Action onFinish)
        {
            // Each step plays the sound, raises one icon and rewrites the text so the first i + 1
            // lines show their change. With three raised skills the steps take 0.6 s, then 0.3 s
            // more pass before onFinish.
            for (int i = 0; i < this.skillIcons.Count; i++)
            {
                AudioManager.PlayForSE(SEKey.EnhancementStatuseplus);
                this.skillIcons[i].SetLevel(this.afterSkills[i].level);
                UpdateText(i + 1);
                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(0.3f);

            onFinish();
        }

        /// <summary>
        /// The first raisedCount skills show "before → after", the others their before level.
        /// </summary>
        private void UpdateText(int raisedCount)
        {
            var lines = new List<string>();
            for (int i = 0; i < this.beforeSkills.Count; i++)
            {
                // Example: a skill named Fire going from level 1 to 3 shows "Fire Lv.1 → Lv.3"
                // while i < raisedCount, otherwise "Fire Lv.1".
                lines.Add(i < raisedCount
                    ? "{0} Lv.{1} → Lv.{2}".Formats(this.beforeSkills[i].name, this.beforeSkills[i].level, this.afterSkills[i].level)
                    : "{0} Lv.{1}".Formats(this.beforeSkills[i].name, this.beforeSkills[i].level));
            }
            this.skillLevelUpText.text = string.Join("\n", lines.ToArray());
        }

        public void FadeIn(Action callback)
        {
            gameObject.SetActive(true);
            tweenPlayer.Play("In", callback);
        }

        public void FadeOut(Action callback)
        {
            // The object is deactivated only after the "Out" tween has ended; callback may be null
            // here.
            tweenPlayer.Play("Out", () => {
                gameObject.SetActive(false);
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
