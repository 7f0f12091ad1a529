/*
 * Deals a fixed amount of damage: the skill's Power, truncated to int, goes to the target's
 * ReceiveFixedAttack together with the defence-through flag and the isEnsureLowerDamage setting
 * chosen at construction, and the outcome is wrapped as an attack ActionDetail.
 */
using UnityEngine;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/*
		敵攻撃でパラメータの値に角マッピングされている固定ダメージ
	*/
	public class FixedAttackAbilityCommand : AbilityCommand
	{
		bool isEnsureLowerDamage = false;		// 必ず減るダメージにするか

		public FixedAttackAbilityCommand (bool isEnsureLowerDamage)
		{
			this.isEnsureLowerDamage = isEnsureLowerDamage;
		}
		
		public ActionDetail Execute (BattleMonsterAction action, AbilityParameter parameter)
		{
			BattleMonster dealer = action.Client;
			int baseDamage = (int)parameter.Power;		// 敵は単体攻撃
			
			// ダメージを与える。
			AttackResult attackResult = parameter.TargetObject.ReceiveFixedAttack (dealer, baseDamage, parameter.IsDefenseThrough, isEnsureLowerDamage);
			
			// 結果に変換する。
			return ActionDetail.CreateForAttack (attackResult, parameter);
		}

		public AbilityType GetAbilityType ()
		{
			return AbilityType.Attack;
		}

	}
	
}
