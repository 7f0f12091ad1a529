/*
 * Removes a whole family of extra statuses, either buffs or debuffs, from the ability's targets.
 * The AbilityType given to the constructor picks the family. Execute walks that family's type
 * list, asks the target object to dispel each type, and returns a detail holding the acting
 * monster, the target and any removed statuses. CanDispel answers the same membership question, so
 * other code can check a status type without dispelling it.
 */
using System;
using Selririx.Moefan.Models.Battle.Status;

namespace Selririx.Moefan.Models.Battle.Ability
{
	using System.Collections.Generic;
	using System.Linq;
	using Utils.Extensions;

	/// <summary>
	/// VIT,INT解除　追加効果解除用アビリティ
	/// エクストラステータス解除
	/// </summary>
	public class DispelExtraStatusCommand : AbilityCommand
	{
		/// <summary>
		/// Only Buff is treated specially; any other value, including Debuff, selects the debuff
		/// list.
		/// </summary>
		private AbilityType abilityType;

		//==================================================

		public DispelExtraStatusCommand(AbilityType abilityType)
		{
			this.abilityType = abilityType;
		}

		//==================================================
		//  AbilityCommand Interface

		/// <summary>
		/// Debuffリスト
		/// </summary>
		private static List<Type> debuffTarget = new List<Type>(){
			typeof(AttackDownStatus),
			typeof(ActiveSpeedDownStatus),
			typeof(CurePowerDownStatus),
			typeof(BindStatus),
			typeof(PoisonStatus),
			typeof(SleepStatus),
			typeof(StunStatus),
			typeof(SilenceStatus),
		};

		/// <summary>
		/// Buffリスト
		/// </summary>
		private static List<Type> buffTarget = new List<Type>(){
			typeof(AttackUpStatus),
			typeof(CurePowerUpStatus),
			typeof(ActiveSpeedUpStatus),
			typeof(ResistUpStatus),
			typeof(ResistDebuffStatus),
			typeof(ResistStunStatus),
			typeof(ResistSilenceStatus),
			typeof(ResistBindStatus),
			typeof(ResistPoisonStatus),
			typeof(ResistAttackDownStatus),
			typeof(ResistCurePowerDownStatus),
			typeof(ResistActiveSpeedDownStatus),
			typeof(ResistBindStatus),
			typeof(ReRaiseStatus),
			typeof(ReflectCurePowerAttackStatus),
			typeof(ReflectAttackStatus),
			typeof(ResistAttackStatus),
			typeof(ResistCurePowerAttackStatus),
			typeof(ResistAttackExcludePhysicsDamageStatus),
			typeof(ResistAttackExcludeMagicDamageStatus),
			typeof(ExpandWeaknessStatus),
			typeof(CriticalDamageUpStatus),
			typeof(CriticalPossibilityUpStatus),
		};

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			List<Type> list = new List<Type>();

			// ディスペル系列限定ディスペル
			if(abilityType == AbilityType.Buff)
				list = buffTarget;
			else
				list = debuffTarget;

			var targets = parameter.TargetObject;

			var recoverStatus = new List<ExistentExtraStatus>();

			// Removed statuses are gathered in list order; for example, the debuff dispel collects
			// attack-down entries before speed-down ones.
			foreach(var type in list)
			{
				recoverStatus.AddRange( parameter.TargetObject.DispelByType(type).ToArray());
			}

			ActionDetail detail = new ActionDetail();

			detail.StatusChangeResult = new ExtraStatusChangeResult(action.Client, new List<ExtraStatusAcceptable>{targets});

			// When nothing was removed, RecoverExtraStatus stays unset, but the detail is still
			// returned.
			if(recoverStatus.Count > 0)
			{
				detail.StatusChangeResult.RecoverExtraStatus = recoverStatus;
			}

			return detail;
		}

		public static bool CanDispel(AbilityType abilityType, Type extraStatusType)
		{
			if(abilityType == AbilityType.Buff)
				return buffTarget.Exists((l) => l == extraStatusType);

			return debuffTarget.Exists((l) => l == extraStatusType);
		}

	}
}
