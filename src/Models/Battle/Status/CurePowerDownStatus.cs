/*
 * Cure-power-down status bound to one element or to all. Apply adds rate, as given, to curePower
 * for matching monsters and combines the result with the incoming correction. Setting reports it
 * as debuff id 104.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    /// <summary>
    /// 魔法力ダウンの状態異常(範囲指定のみ)
    /// </summary>
    public class CurePowerDownStatus : ElementDependenceStatus
    {
        public CurePowerDownStatus(Element element, int rate)
            : base(element, rate) { }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correction = new MonsterParameterCorrection();
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
                correction.curePower += rate;
            }

            return correction + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All) {
                // The All case uses the plain label. Any other element is inserted by its view
                // name, and both cases share debuff id 104.
                return ExtraStatusSetting.CreateAttackDebuff(104, "魔法力DOWN");
            }
            else {
                return ExtraStatusSetting.CreateAttackDebuff(104, "{0}属性魔法力DOWN".Formats(Elements.GetViewName(element)));
            }
        }
    }
}
