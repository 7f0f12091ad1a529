// Rewritten from its callers: the status and skill tabs of the monster detail window.
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common.MonsterCell.Detail
{
    /// <summary>
    /// The status and skill tabs of the monster detail window: the status panel of MonsterGet,
    /// plus one selected skill whose detail is shown. The leader skill comes last.
    /// </summary>
    public class MonsterStatusSetController : MonsterStatusController
    {
        private WrappedUserMonster wrappedUserMonster;

        /// <summary>
        /// The album shows monsters the user may not own, so affection is hidden there.
        /// </summary>
        public void SetMonster(WrappedUserMonster wrappedUserMonster, bool albumMode)
        {
            this.wrappedUserMonster = wrappedUserMonster;
            this.Initialize(wrappedUserMonster);
            if (albumMode)
            {
                loveObject.SetActive(false);
            }
            foreach (var icon in SkillIcons())
            {
                icon.onTap -= OnSkillTap;
                icon.onTap += OnSkillTap;
            }
            this.ResetSelected();
        }

        public void ResetSelected()
        {
            this.Select(-1);
        }

        /// <summary>
        /// Selects the first skill, if the monster has any.
        /// </summary>
        public void SetDefaultSkill()
        {
            this.Select(wrappedUserMonster.Skills.Count > 0 ? 0 : -1);
        }

        private void OnSkillTap(SkillIconCellController icon)
        {
            this.Select(SkillIcons().IndexOf(icon));
        }

        private void Select(int index)
        {
            var icons = SkillIcons();
            var details = new List<UserMonsterSkillDetailController>(skillDetailControllers) { leaderSkillDetailController };
            for (int i = 0; i < icons.Count; i++)
            {
                icons[i].SetSelected(i == index);
                if (i == index)
                {
                    details[i].OnLongTap();
                }
                else
                {
                    details[i].OnTapExit();
                }
            }
        }

        private List<SkillIconCellController> SkillIcons()
        {
            return new List<SkillIconCellController>(skillIconControllers) { leaderSkillIconController };
        }
    }
}
