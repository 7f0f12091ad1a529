/*
 * Computes a damaging hit from the acting monster and applies it to the ability's targets. The
 * abstract base runs the shared steps in Execute. It reads the attacker's parameters and
 * status-based correction, and adds the ability's Bonus to both the attack and cure-power
 * corrections. It asks the subclass for the base damage through GetAttack and adds a random
 * spread. It then passes the result, with element, defense-through and critical data, to the
 * target's ReceiveAttack under the subclass's AttackType. The physical subclass scales
 * AttackPoint; the magic one scales CurePower.
 */
using System;

namespace Selririx.Moefan.Models.Battle.Ability
{
	using Utils.Extensions;

	/// <summary>
	/// 攻撃アビリティ Abstract
	/// </summary>
	public abstract class AttackAbilityCommandBase : AbilityCommand
	{
		/// <summary>
		/// 実際に与えるダメージを取得する。
		/// </summary>
		/// <param name="abilityParameter"></param>
		/// <param name="clientBattleParameter"></param>
		/// <param name="correction">クライアント補正値.</param>
		/// <returns></returns>
		protected abstract long GetAttack(AbilityParameter abilityParameter, BattleMonsterParameter clientBattleParameter, MonsterParameterCorrection correction);

		protected abstract AttackType GetAttackType();

		protected AttackAbilityCommandBase()
		{
			
		}

		//--------------------------------------------------
		//  AbilityCommand Interface

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			// action must be non-null here, because its Client is read without a check.
			var client = action.Client;
			var element = parameter.Element;

			// アタック値を計算する
			var clientBattleParam = client.GetParameter();
			var correction = client.ApplyExtraStatus();

			// ±最大アタック(Quest版＋追加分)の1/16の範囲でランダム値を計算
			var basicAttack = clientBattleParam.AttackPoint/16;
			var randomAttack = UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range(-basicAttack, basicAttack));

			// Both corrections receive the bonus, so the one the subclass reads includes it.
			correction.attackPower += parameter.Bonus;
			correction.curePower += parameter.Bonus;
				
			var attack = this.GetAttack(parameter, clientBattleParam, correction) + randomAttack;
			
			UnityEngine.Debug.Log("[Base({0})/Power({1})/Calc({2})/Buff({3})/Bonus({4})]".Formats(
					clientBattleParam.AttackPoint,
					parameter.Power,
					attack,
					correction.attackPower.Value,
					parameter.Bonus.Value));

			UnityEngine.Debug.Log("Crirical[{0}, {1}, {2}, {3}]".Formats(
					correction.criticalPossibility.Value,
					correction.criticalDamage.Value,
					clientBattleParam.CriticalPossibility.Value,
					clientBattleParam.CriticalDamage.Value));

			var result = parameter.TargetObject.ReceiveAttack(client, new AttackInfo(attack, element, parameter.IsDefenseThrough, correction.criticalPossibility, correction.criticalDamage, correction.elementWeakBonus), this.GetAttackType());
			return ActionDetail.CreateForAttack(result, parameter);
		}

		public AbilityType GetAbilityType()
		{
			return AbilityType.Attack;
		}

	}

	//==================================================

	/// <summary>
	/// 物理攻撃用アビリティ
	/// 通常攻撃
	/// </summary>
	public class AttackAbilityCommand : AttackAbilityCommandBase
	{
		public AttackAbilityCommand()
		{
		}

		protected override long GetAttack(AbilityParameter abilityParameter, BattleMonsterParameter clientBattleParameter, MonsterParameterCorrection correction)
		{
			// Power, truncated to int, builds a Rate that scales AttackPoint, and the attackPower
			// correction then scales that result again.
			return correction.attackPower.convert(new Utils.Rate((int)abilityParameter.Power).convert(clientBattleParameter.AttackPoint));
		}

		protected override AttackType GetAttackType()
		{
			return AttackType.Physics;
		}

	}

	//==================================================

	public class CurePowerAttackAbilityCommand : AttackAbilityCommandBase
	{
		public CurePowerAttackAbilityCommand()
		{
		}

		protected override long GetAttack(AbilityParameter abilityParameter, BattleMonsterParameter clientBattleParameter, MonsterParameterCorrection correction)
		{
			// Uses the same two-step scaling as the physical attack, but starts from CurePower and
			// applies the curePower correction.
			return correction.curePower.convert(new Utils.Rate((int)abilityParameter.Power).convert(clientBattleParameter.CurePower));
		}

		protected override AttackType GetAttackType()
		{
			return AttackType.Magic;
		}

	}
}
