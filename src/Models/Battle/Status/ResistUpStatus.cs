/*
 * Element-resistance-up status. Apply adds resist entries to a new correction and combines them
 * with the incoming one. Setting picks a defense buff id per element.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
	/// <summary>
	/// ダメージ軽減の状態異常(範囲指定のみ)
	/// </summary>
	public class ResistUpStatus : ElementDependenceStatus
	{
		public ResistUpStatus(Element element, int rate)
			: base(element, rate) { }

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			var correction = new MonsterParameterCorrection();
			// Element.All expands into four separate resist entries, Fire, Earth, Air and Water,
			// each at rate. Unlike the other element statuses, the monster's own element is not
			// checked here.
			if (element == Element.All) {
				//炎、土、風、水耐性UP
				correction.resist.Add(new MonsterElementResist(Element.Fire, rate));
				correction.resist.Add(new MonsterElementResist(Element.Earth, rate));
				correction.resist.Add(new MonsterElementResist(Element.Air, rate));
				correction.resist.Add(new MonsterElementResist(Element.Water, rate));
			}
			else {
				correction.resist.Add(new MonsterElementResist(element, rate));
			}

			return correction + monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			var buffId = 2;
			// The default id 2 covers Element.All and any element without a case; Fire, Water, Air
			// and Earth map to ids 4 through 7.
			switch (element) {
				case Element.Fire: buffId = 4; break;
				case Element.Water: buffId = 5; break;
				case Element.Air: buffId = 6; break;
				case Element.Earth: buffId = 7; break;
			}

			return ExtraStatusSetting.CreateDefenseBuff(buffId, "{0}属性耐性UP".Formats(Elements.GetViewName(element)));
		}
	}
}
