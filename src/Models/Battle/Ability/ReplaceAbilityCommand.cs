/*
 * Swaps one of the caster's active skills for another. Power is read as a skill id and looked up
 * in AllSkills. The active skill in Skills that shares its SkillIndex is replaced, and the
 * incoming skill's recast is reset.
 */
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// スキル置換コマンド
	/// </summary>
	public class ReplaceAbilityCommand : AbilityCommand
	{
		public ReplaceAbilityCommand ()
		{
		}

		public ActionDetail Execute (BattleMonsterAction action, AbilityParameter parameter)
		{
			long targetSkillId = parameter.Power;


			BattleSkill afterSkill = action.Client.AllSkills.Find (l => l.Skill.id == targetSkillId);

			BattleSkill beforeSkill = action.Client.Skills.Find (l => l.SkillIndex == afterSkill.SkillIndex);
			
			// 置き換え
			action.Client.ReplaceSkill (beforeSkill, afterSkill);
			
			// 置き換えたので残りカウントを解消
			afterSkill.ResetRecast ();
			
			return ActionDetail.CreateForReplaceSkill(new ReplaceSkillResult (beforeSkill, afterSkill), parameter);
		}
	}

}
