/*
 * A status effect that adds its rate to a monster's speed correction when its element is All or
 * matches the monster's original element. It also supplies a buff display setting labelled with
 * the element's view name.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    public class ActiveSpeedUpStatus : ElementDependenceStatus
    {
        public ActiveSpeedUpStatus(Element element, int rate)
            : base(element, rate)
        {
        }

        public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
        {
            var correctionMPC = new MonsterParameterCorrection();
            if (element == Element.All || element == monsterParameterCorrection.originalParameter.element)
            {
                correctionMPC.speed += rate;
            }
            // The separate correction holds only this status's speed change, and the + operator
            // combines it with the incoming correction to give the returned value.
            return correctionMPC + monsterParameterCorrection;
        }

        public override ExtraStatusSetting Setting()
        {
            if (element == Element.All)
            {
                return ExtraStatusSetting.CreateAttackBuff(3L, "行動速度UP");
            }
            return ExtraStatusSetting.CreateAttackBuff(3L, "{0}属性の行動速度UP".Formats(Elements.GetViewName(element)));
        }
    }    
}
