/*
 * Records the skill that was replaced and the skill that took its place, both fixed at
 * construction.
 */
using UnityEngine;

namespace Selririx.Moefan.Models.Battle {
	public class ReplaceSkillResult {
		public ReplaceSkillResult(BattleSkill before, BattleSkill after)
		{
			this.Before = before;
			this.After = after;
		}
		
		public BattleSkill Before { get; private set; }
		public BattleSkill After { get; private set; }
	}
}
