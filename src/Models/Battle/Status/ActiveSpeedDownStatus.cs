/*
 * A status effect that adds its rate to a monster's speed correction when its element is All or
 * matches the monster's original element. It also supplies a debuff display setting whose label
 * names the element unless the element is All.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    public class ActiveSpeedDownStatus : ElementDependenceStatus
    {
        public ActiveSpeedDownStatus(Element element, int rate)
            : base(element, rate)
        {
        }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correctionMPC = new MonsterParameterCorrection();
            // A status with Element.All affects any monster; any other element affects only
            // monsters whose original element equals it.
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element)
            {
                correctionMPC.speed += rate;
            }
            return correctionMPC + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All)
            {
                return ExtraStatusSetting.CreateActiveSpeedDebuff(103L, "行動速度DOWN");
            }
            return ExtraStatusSetting.CreateActiveSpeedDebuff(103L, "{0}属性の行動速度DOWN".Formats(Elements.GetViewName(element)));
        }
    }    
}
