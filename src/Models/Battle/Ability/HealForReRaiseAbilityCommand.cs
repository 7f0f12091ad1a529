/*
 * Heals the target by exactly the skill's Power, truncated to int and raised to at least 1. It
 * uses neither the caster's parameters nor any random spread; the caster is passed only as the
 * source of the recovery.
 */
using UnityEngine;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// 復活用の回復コマンド
	/// </summary>
	public class HealForReRaiseAbilityCommand : AbilityCommand
	{
		public HealForReRaiseAbilityCommand ()
		{
		}

		/// <summary>
		/// 実行
		/// </summary>
		/// <param name="action"></param>
		/// <param name="parameter"></param>
		public ActionDetail Execute (BattleMonsterAction action, AbilityParameter parameter)
		{
			BattleMonster client = action.Client;

			var healPower = Mathf.Max ((int)parameter.Power, 1);

			// 回復ダメージを与える。
			RecoverResult recoverResult = parameter.TargetObject.ReceiveRecover (client, new RecoverPower (healPower));
		
			// 結果に変換する。
			return ActionDetail.CreateForRecover (recoverResult, parameter);
		}
	
		public AbilityType GetAbilityType ()
		{
			return AbilityType.Heal;
		}
	}
}
