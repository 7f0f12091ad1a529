/*
 * Status that raises the bonus for hitting weak elements, bound to one element or to all. Apply
 * adds rate to elementWeakBonus for matching monsters and combines it with the incoming
 * correction.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
	/// <summary>
	/// 弱点属性へ攻撃するダメージアップの状態異常(範囲指定のみ)
	/// </summary>
	public class ExpandWeaknessStatus : ElementDependenceStatus
	{
		public ExpandWeaknessStatus(Element element, int rate)
			: base(element, rate) { }

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			var correction = new MonsterParameterCorrection();
			if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
				correction.elementWeakBonus += rate;
			}

			return correction + monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			if (element == Element.All) {
				// Setting uses CreateBuff with id 24 rather than the attack-buff factory, and the
				// per-element label names the monster's element.
				return ExtraStatusSetting.CreateBuff(24, "弱点属性へのダメージUP");
			}
			else {
				return ExtraStatusSetting.CreateBuff(24, "{0}属性モン娘に弱点属性へのダメージUP".Formats(Elements.GetViewName(element)));
			}
		}
	}
}
