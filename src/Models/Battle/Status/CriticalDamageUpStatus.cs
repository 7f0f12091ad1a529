/*
 * Critical-damage-up status bound to one element or to all. Apply adds rate to criticalDamage for
 * monsters whose original element matches, then combines it with the incoming correction. Setting
 * reports it as attack buff id 1.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    /// <summary>
    /// クリティカルダメージアップの状態異常(範囲指定のみ)
    /// </summary>
    public class CriticalDamageUpStatus : ElementDependenceStatus
    {
        public CriticalDamageUpStatus(Element element, int rate)
            : base(element, rate) { }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correction = new MonsterParameterCorrection();
            // With element Fire and rate 10, a Fire monster gains 10 critical damage in the new
            // correction, while an Earth monster gains nothing.
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
                correction.criticalDamage += rate;
            }

            return correction + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All) {
                return ExtraStatusSetting.CreateAttackBuff(1, "クリティカルダメージUP");
            }
            else {
                return ExtraStatusSetting.CreateAttackBuff(1, "{0}属性のクリティカルダメージUP".Formats(Elements.GetViewName(element)));
            }
        }
    }
}
