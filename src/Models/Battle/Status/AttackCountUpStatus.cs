/*
 * Status that adds a set number to attackCount for monsters of its element, or to all with
 * Element.All; unlike AddAttackCountStatus, stacked instances keep adding with no cap.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class AttackCountUpStatus : ElementDependenceStatus
	{
		private int addAttackCount;

		public AttackCountUpStatus(Element element, int addAttackCount) : base(element, addAttackCount)
		{
			this.addAttackCount = addAttackCount;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			MonsterParameterCorrection monsterParameterCorrection2 = new MonsterParameterCorrection();
			// For any other element the fresh correction keeps its default attackCount before
			// being combined with the input.
			if (this.element == Element.All || this.element == monsterParameterCorrection.originalParameter.element)
			{
				monsterParameterCorrection2.attackCount += this.addAttackCount;
			}
			return monsterParameterCorrection2 + monsterParameterCorrection;
		}

		/// <summary>
		/// Uses the same icon number and labels as AddAttackCountStatus, so the two look alike on
		/// screen.
		/// </summary>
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
