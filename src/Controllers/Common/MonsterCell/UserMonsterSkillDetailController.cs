/*
 * Shows a skill icon with a hidden name-and-description panel that a long tap reveals and a tap
 * exit hides. Initialize must run first; until it does, isSetSkill stays false and both tap
 * handlers return without doing anything.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    // スキルの詳細用コントローラです
    public class UserMonsterSkillDetailController : SelririxMonoBehaviour
    {
        public Image skillIconImage;
        public GameObject detailObject;
        public Text detailName;
        public Text detailDescription;

        private bool isSetSkill;

        public void Initialize(UserSkill userSkill, bool isLeaderSkill = false)
        {
            skillIconImage.overrideSprite = BattleResourceManager.Instance.LoadSkillIcon(userSkill);
            // The panel starts hidden on every Initialize and only opens again on a long tap.
            detailObject.SetActive(false);
            detailName.text = userSkill.name;
            // Leader skills show only the description. Other skills also get a second line with
            // userSkill.recast as the number of turns before the skill can be reused.
            detailDescription.text = isLeaderSkill ? "{0}".Formats(userSkill.description) :
                "{0}\n(再使用可能まで{1}ターン)".Formats(userSkill.description, userSkill.recast);
            isSetSkill = true;
        }

        public void OnLongTap()
        {
            if(!isSetSkill)
            {
                return;
            }
            detailObject.SetActive(true);
        }

        public void OnTapExit()
        {
            if (!isSetSkill)
            {
                return;
            }
            detailObject.SetActive(false);
        }
    }
}
