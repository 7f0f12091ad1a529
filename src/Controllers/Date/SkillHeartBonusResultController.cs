/*
 * Fills a result panel for the bonus given when a bond level with this monster is first reached.
 * It shows the bonus monster's icon and a message naming the level reached. Initialize stores the
 * two monster snapshots and the optional bonus, then fills the icon and the text. The two-argument
 * overload passes a null bonus, which leaves the icon unchanged.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
    public class SkillHeartBonusResultController : SelririxMonoBehaviour
    {
        public Image monsterIcon;
        public Text description;

        private WrappedUserMonster before;
        private WrappedUserMonster after;
        private GotBonus skillHeartBonus;

        public void Initialize(WrappedUserMonster before, WrappedUserMonster after, GotBonus skillHeartBonus)
        {
            this.before = before;
            this.after = after;
            this.skillHeartBonus = skillHeartBonus;

            InitializeMonsterIcon();
            InitializeDescription();
        }

        public void Initialize(WrappedUserMonster before, WrappedUserMonster after)
        {
            Initialize(before, after, null);
        }

        void InitializeMonsterIcon()
        {
            // With no bonus the override sprite is not touched, so the image keeps whatever it
            // already showed.
            if (skillHeartBonus == null) return;
            // The icon comes from the monster carried inside the bonus, not from the before or
            // after snapshot.
            var battleImageId = skillHeartBonus.userMonster.monster.monster.GetBattleImageId();
            monsterIcon.overrideSprite = MonsterResourceManager.Instance.ReadIconImage(battleImageId);
        }

        void InitializeDescription()
        {
            // The level is read from the after snapshot, so the message names the level just
            // reached.
            var afterLevel = after.UserMonster.currentLoveLevel.level;
            description.text = string.Format("初めてこの娘との親愛度レベルが「{0}」になったため、\n" +
                "神秘の妖精をプレゼント！",
                GetLevelText(afterLevel));
        }

        string GetLevelText(int level)
        {
            // Levels 5 and above show a fixed label instead of a number: level 3 gives "3", and
            // level 7 gives the label.
            if (level >= 5) return "俺の嫁";
            return string.Format("{0}", level);
        }

        public void Render(Action callback)
        {
        }
    }
}
