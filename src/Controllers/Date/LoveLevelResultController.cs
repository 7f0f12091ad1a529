using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
    /// <summary>
    /// Shows the love level before and after a date and, with a skill-open bonus, the skill the
    /// new level opened.
    /// </summary>
    public class LoveLevelResultController : SelririxMonoBehaviour
    {
        public Text beforeLoveLevel;
        public Text afterLoveLevel;
        public Text description;
        public BasicTweenPlayer skillOpenTweenPlayer;

        public void Initialize(WrappedUserMonster before, WrappedUserMonster after)
        {
            Initialize(before, after, null);
        }

        /// <summary>
        /// Skill2Open opens the second skill slot, Skill3Open the third, Skill4Open the fourth.
        /// </summary>
        public void Initialize(WrappedUserMonster before, WrappedUserMonster after, GotBonus skillOpenBonus)
        {
            beforeLoveLevel.text = GetLevelText(before.UserMonster.currentLoveLevel.level);
            afterLoveLevel.text = GetLevelText(after.UserMonster.currentLoveLevel.level);
            description.text = string.Format("{0}との親愛度レベルが上がりました！", after.UserMonster.monster.name);
            if (skillOpenBonus != null) {
                var skill = after.Skills[skillOpenBonus.GetKind() - GotBonus.Kind.Skill2Open + 1];
                description.text += string.Format("\nスキル「{0}」が使えるようになりました！", skill.name);
            }
        }

        public void Render(Action callback)
        {
            skillOpenTweenPlayer.Play("SkillOpen", callback);
        }

        string GetLevelText(int level)
        {
            if (level >= 5) return "俺の嫁";
            return level.ToString();
        }
    }
}
