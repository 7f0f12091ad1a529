/*
 * Attack-down status bound to one element or to all of them. Apply adds rate, as given, to the
 * attack power of the incoming correction for matching monsters. Setting supplies debuff id 101
 * and its label.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    /// <summary>
    /// 攻撃力ダウンの状態異常(範囲指定のみ)
    /// </summary>
    public class AttackDownStatus : ElementDependenceStatus
    {
        public AttackDownStatus(Element element, int rate)
            : base(element, rate) { }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correction = new MonsterParameterCorrection();
            // Element.All matches every monster; otherwise only a monster whose original element
            // equals this one is affected, so a Fire status leaves a Water monster's attack
            // untouched.
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
                correction.attackPower += rate;
            }

            return correction + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All) {
                return ExtraStatusSetting.CreateAttackDebuff(101, "攻撃力DOWN");
            }
            else {
                return ExtraStatusSetting.CreateAttackDebuff(101, "{0}属性の攻撃力DOWN".Formats(Elements.GetViewName(element)));
            }
        }
    }
}
