/*
 * Cure-power-up status bound to one element or to all. Apply adds rate to curePower only when the
 * element is All or equals the monster's original element. Setting reports it as attack buff id 8.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
	/// <summary>
	/// 魔法力アップの状態異常(範囲指定のみ)
	/// </summary>
	public class CurePowerUpStatus : ElementDependenceStatus
	{
		public CurePowerUpStatus(Element element, int rate)
			: base(element, rate) { }

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			var correction = new MonsterParameterCorrection();
			// A monster of another element falls through with an empty correction, which is still
			// combined with the input.
			if (element == Element.All || element == monsterParameterCorrection.originalParameter.element) {
				correction.curePower += rate;
			}

			return correction + monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			if (element == Element.All) {
				return ExtraStatusSetting.CreateAttackBuff(8, "魔法力UP");
			}
			else {
				return ExtraStatusSetting.CreateAttackBuff(8, "{0}属性の魔法力UP".Formats(Elements.GetViewName(element)));
			}
		}
	}
}
