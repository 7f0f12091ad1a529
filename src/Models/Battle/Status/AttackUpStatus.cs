/*
 * Attack-up status bound to one element or to all. Apply raises attack power by rate only for
 * matching monsters and chains the result onto the incoming correction. Setting gives buff id 1
 * and its label.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    /// <summary>
    /// 攻撃力アップの状態異常(範囲指定のみ)
    /// </summary>
    public class AttackUpStatus : ElementDependenceStatus
    {
        public AttackUpStatus(Element element, int rate)
            : base(element, rate) { }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correction = new MonsterParameterCorrection();
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
                correction.attackPower += rate;
            }

            // The new correction is combined with the incoming one through
            // MonsterParameterCorrection's + operator, so an unmatched monster gets the input
            // combined with an empty correction.
            return correction + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All) {
                return ExtraStatusSetting.CreateAttackBuff(1, "攻撃力UP");
            }
            else {
                return ExtraStatusSetting.CreateAttackBuff(1, "{0}属性の攻撃力UP".Formats(Elements.GetViewName(element)));
            }
        }
    }
}
