/*
 * Sorts each skill Ability into the broader AbilityType category used by the battle code: Buff,
 * None, Debuff, a dispel kind, Heal, CureRecast or Attack. GetAbilityType is a single switch with
 * no state, and AddedExtraStatusAbiliityCommand forwards its own classification to it.
 */
namespace Selririx.Moefan.Models.Battle.Ability
{
	using Ability = Selririx.Moefan.Models.Entities.SkillParameter.Ability;

	public class AbilityTypes
	{
		//==================================================
		// Constructors

		public AbilityTypes()
		{
		}

		//==================================================

		/// <summary>
		/// スキルアビリティからアビリティ属性を取得する
		/// </summary>
		public static AbilityType GetAbilityType(Entities.SkillParameter.Ability ability)
		{
			switch(ability)
			{
				// バフ
				case Ability.AttackUp:
				case Ability.CurePowerUp:
				case Ability.SpeedUp:
				case Ability.LifePointUp:
				case Ability.ChainTimeUp:
				case Ability.ResistUp:
				case Ability.ResistExtraStatus:
				case Ability.ResistStun:
				// Barrier counts as a buff here, even though the status command uses its Power as
				// the duration.
				case Ability.Barrier:
				case Ability.AttackCountUp:

				case Ability.ResistBind:
				case Ability.ResistPoison:
				case Ability.ResistAttackDown:
				case Ability.ResistCurePowerDown:
				case Ability.ResistActiveSpeedDown:
				case Ability.ResistSilence:

				case Ability.ReflectCurePowerAttack:
				case Ability.ReflectAttack:
				case Ability.ReRaise:
				case Ability.AttackThroughBarrier:
				case Ability.CurePowerAttackThroughBarrier:
				case Ability.ResistCurePowerAttack:
				case Ability.ResistAttack:
				case Ability.ExpandWeakness:
					return AbilityType.Buff;

				// Buff扱いだけど特に処理しない
				case Ability.AddAbility:
				case Ability.ReplaceSkill:
					return AbilityType.None;

				// デバフ
				case Ability.AttackDown:
				case Ability.CurePowerDown:
				case Ability.SpeedDown:
				case Ability.Poison:
				case Ability.Stun:
				case Ability.Sleep:
				case Ability.Silence:
				case Ability.Bind:
					return AbilityType.Debuff;

				// ディスペル
				case Ability.DispelDebuff:
				case Ability.DispelStun:
				case Ability.DispelBind:
					return AbilityType.DispelDebuff;

				case Ability.DispelBuff:
					return AbilityType.DispelBuff;

				// 回復
				case Ability.Heal:
				case Ability.HealForReRaise:
					return AbilityType.Heal;

				case Ability.CureRecast:
					return AbilityType.CureRecast;

				// 攻撃
				case Ability.Attack:
				case Ability.CurePowerAttack:
				case Ability.FixedAttack:
				case Ability.FixedAttackByReflect:
				case Ability.FixedAttackByPoison:
				case Ability.RatioAttack:
				// The default arm shares the Attack result. So any value not listed above,
				// including CriticalPossibilityUp, CriticalDamageUp and AddAttackCount, is
				// classified as Attack.
				default:
					return AbilityType.Attack;
			}
		}
	}
}
