/*
 * Turns a status-granting ability into a timed extra status on its targets and reports which
 * targets took it. Execute calls GetExtraStatus to build the concrete status from the stored
 * ability and the AbilityParameter, then resolves the duration. It wraps both in an
 * ExistentExtraStatus and offers that to the target object, whose Accept call decides which
 * targets take it. The accepted targets and the acting monster, when there is one, go into an
 * ExtraStatusChangeResult that becomes the returned ActionDetail. SetOverrideDuration must be
 * called before Execute to have any effect.
 */
using System;
using Status = Selririx.Moefan.Models.Battle.Status;
using Utils = Selririx.Moefan.Utils;

using DateTime = System.DateTime;
using GameObject = UnityEngine.GameObject;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	///  付加効果ステータスを付随するアビリティコマンドクラス
	/// </summary>
	public class AddedExtraStatusAbiliityCommand : AbilityCommand
	{
		/// <summary>
		/// Set once in the constructor; GetExtraStatus and GetAbilityType both switch on it.
		/// </summary>
		private Entities.SkillParameter.Ability ability;
		/// <summary>
		/// Starts as None. Once SetOverrideDuration sets it, its value replaces every other
		/// duration source in Execute.
		/// </summary>
		private Utils.Option<int> overrideDuration;

		//==================================================
		// Constructors

		public AddedExtraStatusAbiliityCommand(Entities.SkillParameter.Ability ability)
		{
			this.ability = ability;
			this.overrideDuration = new Utils.None<int>();
		}

		//==================================================

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			var status = this.GetExtraStatus(parameter);
			// The duration is resolved in order: the parameter's Duration, then Power for a
			// barrier, then the override if one is set, and the later rule wins. For example, a
			// barrier with Duration 10 and Power 3.7 lasts 3, because the cast truncates. It lasts
			// 5 if SetOverrideDuration(5) was called.
			var duration = parameter.Duration;

			// 堅牢なので、威力をターン数として使用する
			if(status is Status.BarrierStatus)
				duration = (int)parameter.Power;

			if(this.overrideDuration.IsDefined())
				duration = this.overrideDuration.Get();
				
			// The status and its resolved duration are bundled once. That same ExistentExtraStatus
			// instance is offered to the target and stored on the result.
			var existentStatus = ExistentExtraStatus.Create(parameter, status, duration);
			
			// 追加出来たか確認する
			var acceptTargets = parameter.TargetObject.Accept(existentStatus);

			// A null or empty action is accepted here, and the result then has no source monster.
			// The attack commands, by contrast, read action.Client without a check.
			BattleMonster source = null;
			if(action != null && action.NonEmpty())
			{
				source = action.Client;
			}

			var result = new ExtraStatusChangeResult(source, acceptTargets);
			result.ExtraStatus = existentStatus;

			return ActionDetail.CreateForExtraStatusChange(result, parameter);
		}

		/// <summary>
		/// Stores a fixed duration that Execute uses in place of the parameter or barrier value.
		/// Calling it again replaces the earlier value.
		/// </summary>
		public void SetOverrideDuration(int duration)
		{
			this.overrideDuration = new Utils.Some<int>(duration);
		}

		public AbilityType GetAbilityType()
		{
			// The category follows the stored ability; for example, Poison gives Debuff and
			// ReRaise gives Buff.
			return AbilityTypes.GetAbilityType(this.ability);
		}
		
		//--------------------------------------------------

		/// <summary>
		/// 生成したアビリティデータからエクストラステータスを生成する
		/// </summary>
		public ExtraStatus GetExtraStatus(AbilityParameter parameter)
		{
			// Stays null for any ability without a case below, and Execute passes it on unchanged.
			// The status constructors differ: some take Element and the int-truncated Power, some
			// take only Power, many take nothing, and Poison receives the whole parameter.
			ExtraStatus status = null;
			switch( this.ability )
			{
				// バフ
				case Entities.SkillParameter.Ability.AttackUp:
					status = new Status.AttackUpStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.AttackDown:
					status = new Status.AttackDownStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.SpeedUp:
					status = new Status.ActiveSpeedUpStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.SpeedDown:
					status = new Status.ActiveSpeedDownStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.CurePowerUp:
					status = new Status.CurePowerUpStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.CurePowerDown:
					status = new Status.CurePowerDownStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.CriticalDamageUp:
					status = new Status.CriticalDamageUpStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.CriticalPossibilityUp:
					status = new Status.CriticalPossibilityUpStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.LifePointUp:
					status = new Status.LifePointUpStatus((int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.ResistUp:
					status = new Status.ResistUpStatus(parameter.Element, (int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.ResistExtraStatus:
					status = new Status.ResistDebuffStatus();
					break;
				case Entities.SkillParameter.Ability.ResistStun:
					status = new Status.ResistStunStatus();
					break;
				case Entities.SkillParameter.Ability.ResistBind:
					status = new Status.ResistBindStatus();
					break;
				case Entities.SkillParameter.Ability.ResistPoison:
					status = new Status.ResistPoisonStatus();
					break;
				case Entities.SkillParameter.Ability.ResistAttackDown:
					status = new Status.ResistAttackDownStatus();
					break;
				case Entities.SkillParameter.Ability.ResistCurePowerDown:
					status = new Status.ResistCurePowerDownStatus();
					break;
				case Entities.SkillParameter.Ability.ResistActiveSpeedDown:
					status = new Status.ResistActiveSpeedDownStatus();
					break;
				case Entities.SkillParameter.Ability.ResistSilence:
					status = new Status.ResistSilenceStatus();
					break;

				// デバフ
				case Entities.SkillParameter.Ability.Stun:
					status = new Status.StunStatus();
					break;
				case Entities.SkillParameter.Ability.Sleep:
					status = new Status.SleepStatus();
					break;
				case Entities.SkillParameter.Ability.Silence:
					status = new Status.SilenceStatus();
					break;
				case Entities.SkillParameter.Ability.Bind:
					status = new Status.BindStatus();
					break;
				case Entities.SkillParameter.Ability.Barrier:
					// Barrier gets no Power argument, because Execute uses its Power as the
					// duration instead.
					status = new Status.BarrierStatus();
					break;
				case Entities.SkillParameter.Ability.Poison:
					{
						// 毒は追加時にダメージ算出を行う
						status = new Status.PoisonStatus(parameter);
					}
					break;

				//--------------------------------------------------

				// 攻撃回数アップ
				case Entities.SkillParameter.Ability.AttackCountUp:
					status = new Status.AttackCountUpStatus(parameter.Element, (int)parameter.Power);
					break;

				// 攻撃回数付加
				case Entities.SkillParameter.Ability.AddAttackCount:
					status = new Status.AddAttackCountStatus(parameter.Element);
					break;

				// アビリティ付加
				case Entities.SkillParameter.Ability.AddAbility:
					// AddAbility passes the parent battle skill and the original skill parameter
					// rather than Element or Power.
					status = new Status.AddAbilityStatus(parameter.ParentBattleSkill, parameter.OriginalSkillParameter);
					break;

				// 攻撃・回復吸収
				case Entities.SkillParameter.Ability.ReflectAttack:
					status = new Status.ReflectAttackStatus((int)parameter.Power);
					break;
				case Entities.SkillParameter.Ability.ReflectCurePowerAttack:
					status = new Status.ReflectCurePowerAttackStatus((int)parameter.Power);
					break;
				
				// 身代わり
				case Entities.SkillParameter.Ability.ReRaise:
					status = new Status.ReRaiseStatus((int)parameter.Power);
					break;

				// 物理ダメージ無効
				case Entities.SkillParameter.Ability.AttackThroughBarrier:
					status = new Status.ResistAttackExcludePhysicsDamageStatus((int)parameter.Power);
					break;

				// 魔法ダメージ無効
				case Entities.SkillParameter.Ability.CurePowerAttackThroughBarrier:
					status = new Status.ResistAttackExcludeMagicDamageStatus((int)parameter.Power);
					break;

				// 物理ダメージ No-Miss
				case Entities.SkillParameter.Ability.ResistAttack:
					status = new Status.ResistAttackStatus();
					break;

				// 魔法ダメージ No-Miss
				case Entities.SkillParameter.Ability.ResistCurePowerAttack:
					status = new Status.ResistCurePowerAttackStatus();
					break;
				
				// 弱点度アップ
				case Entities.SkillParameter.Ability.ExpandWeakness:
					status = new Status.ExpandWeaknessStatus(parameter.Element, (int)parameter.Power);
					break;
			}

			return status;
		}

	}

}
