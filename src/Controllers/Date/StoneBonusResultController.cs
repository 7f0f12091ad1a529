/*
 * Fills a result panel for the stone reward given when the bond with a monster first reaches its
 * limit. It sets a count label and a message that names the monster's race and the same count. The
 * two-argument Initialize passes a null bonus. In that case both texts use an empty count, so the
 * value label reads only "x".
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
    public class StoneBonusResultController : SelririxMonoBehaviour
    {
        public Text value;
        public Text description;

        private WrappedUserMonster before;
        private WrappedUserMonster after;
        private GotBonus stoneBonus;

        public void Initialize(WrappedUserMonster before, WrappedUserMonster after, GotBonus stoneBonus)
        {
            this.before = before;
            this.after = after;
            this.stoneBonus = stoneBonus;

            InitializeValue();
            InitializeDescription();
        }

        public void Initialize(WrappedUserMonster before, WrappedUserMonster after)
        {
            Initialize(before, after, null);
        }

        void InitializeValue()
        {
            // A bonus value of "50" gives "x50", and a null bonus gives "x".
            value.text = string.Format("x{0}", stoneBonus != null ? stoneBonus.value : string.Empty);
        }

        void InitializeDescription()
        {
            // The race from the after snapshot fills {0} and the bonus value fills {1}, through
            // the Formats extension.
            string character = after.UserMonster.monster.race;
            string point = stoneBonus != null ? stoneBonus.value : string.Empty;
            description.text = ("あなたは初めてこの娘との絆を極限まで高めました！\n" +
                "{0}は紛れもなくあなたの嫁です！\n" +
                "お祝いとして魔鉱石{1}個をプレゼント！").Formats(character,point);
        }

        public void Render(Action callback)
        {
        }
    }
}
