/*
 * Critical-rate-up status bound to one element or to all. Apply adds rate to criticalPossibility
 * for matching monsters and chains the result onto the incoming correction. Setting shares attack
 * buff id 1 with the other attack-side buffs.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    /// <summary>
    /// クリティカル発生率アップの状態異常(範囲指定のみ)
    /// </summary>
    public class CriticalPossibilityUpStatus : ElementDependenceStatus
    {
        public CriticalPossibilityUpStatus(Element element, int rate)
            : base(element, rate) { }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correction = new MonsterParameterCorrection();
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
                correction.criticalPossibility += rate;
            }

            return correction + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All) {
                // The All case uses the plain label. A single element is named through
                // Elements.GetViewName inside the formatted label, and both cases keep id 1.
                return ExtraStatusSetting.CreateAttackBuff(1, "クリティカル発生率UP");
            }
            else {
                return ExtraStatusSetting.CreateAttackBuff(1, "{0}属性のクリティカル発生率UP".Formats(Elements.GetViewName(element)));
            }
        }
    }
}
