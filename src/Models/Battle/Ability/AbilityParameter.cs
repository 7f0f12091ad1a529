/*
 * Mutable set of values for one ability application: the ability, element, duration, power, effect
 * name, defense-through flag and bonus, plus the target and the skill it came from;
 * AbilityParameters builds and copies these.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability {
	/// <summary>
	/// Abilityの内容を表すパラメータ.
	/// </summary>
	public class AbilityParameter {
		public SkillParameter.Ability Ability { get; set; }
		public Element Element { get; set; }
		public int Duration { get; set; }
		public long Power { get; set; }
		public string EffectPattern { get; set; }
		public bool IsDefenseThrough { get; set; }
		public Rate Bonus { get; set; }

		public SkillParameter.Target Target { get; set; }
		public BattleObject TargetObject { get; set; }
		public BattleSkill ParentBattleSkill { get; set; }
		public SkillParameter OriginalSkillParameter { get; set; }
	}
}
