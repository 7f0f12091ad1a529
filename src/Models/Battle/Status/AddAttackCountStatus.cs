/*
 * Status that grants one extra attack to monsters of its element, or to all with Element.All,
 * capping addAttackCount at one however many such statuses stack.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class AddAttackCountStatus : ElementDependenceStatus
	{
		public AddAttackCountStatus(Element element) : base(element, 0)
		{
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			MonsterParameterCorrection monsterParameterCorrection2 = new MonsterParameterCorrection();
			if (this.element == Element.All || this.element == monsterParameterCorrection.originalParameter.element)
			{
				monsterParameterCorrection2.addAttackCount++;
			}
			MonsterParameterCorrection result = monsterParameterCorrection2 + monsterParameterCorrection;
			// Example: an incoming addAttackCount of 1 plus this status's 1 gives 2, which is cut
			// back to 1; an incoming 0 becomes 1.
			bool flag = result.addAttackCount > 1;
			if (flag)
			{
				result.addAttackCount = 1;
			}
			return result;
		}

		public override ExtraStatusSetting Setting()
		{
			if (this.element == Element.All)
			{
				return ExtraStatusSetting.CreateAttackBuff(11L, "攻撃回数UP");
			}
			return ExtraStatusSetting.CreateAttackBuff(11L, "{0}属性の攻撃回数UP".Formats(new object[]
			{
				Elements.GetViewName(this.element)
			}));
		}
	}
}
