/*
 * Deals damage expressed as a ratio: the skill's Power, truncated to int, becomes a Rate passed to
 * the target's ReceiveRatioAttack with the defence-through flag, and the outcome is wrapped as an
 * attack ActionDetail.
 */
using UnityEngine;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class RatioAttackAbilityCommand : AbilityCommand
	{
	
		public RatioAttackAbilityCommand ()
		{
		}

		public ActionDetail Execute (BattleMonsterAction action, AbilityParameter parameter)
		{
			BattleMonster client = action.Client;
			Selririx.Moefan.Utils.Rate ratio = new Selririx.Moefan.Utils.Rate ((int)parameter.Power);
		
			// ダメージを与える。
			AttackResult attackResult = parameter.TargetObject.ReceiveRatioAttack (client, ratio, parameter.IsDefenseThrough);
		
			// 結果に変換する。
			return ActionDetail.CreateForAttack (attackResult, parameter);
		}

		public AbilityType GetAbilityType ()
		{
			return AbilityType.Attack;
		}
	}
	
}
