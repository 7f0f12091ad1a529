/*
 * Maps a skill's Ability value to a new command object that carries out that ability in battle.
 * Create is one switch. Attack abilities go to the attack command classes. Heals and recast
 * recovery get their own commands, and the dispels get dispel commands. Every status-granting
 * ability goes to one AddedExtraStatusAbiliityCommand, which keeps the ability it was built for
 * and later picks the concrete status itself. Each call returns a new instance, so per-command
 * state such as an overridden duration on the status command is not shared between calls.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class AbilityCommandCreator
	{
		public AbilityCommandCreator()
		{
		}

		//==================================================

		// アビリティを次のコマンドパターンクラスに渡して返す
		public static AbilityCommand Create(Entities.SkillParameter.Ability ability)
		{
			// Values with no case here, such as ChainTimeUp, leave the switch and reach the null
			// return, so callers must check for null before executing the command.
			switch( ability )
			{
				// 攻撃関連
				case Entities.SkillParameter.Ability.Attack:				// 通常攻撃
					return new AttackAbilityCommand();
				case Entities.SkillParameter.Ability.FixedAttack:			// 固定値ダメージ
					// FixedAttack and FixedAttackByReflect both pass false, so these two cases
					// build identical commands; only the poison variant passes true.
					return new FixedAttackAbilityCommand(false);
				case Entities.SkillParameter.Ability.FixedAttackByReflect:	// ダメージ反射
					return new FixedAttackAbilityCommand(false);
				case Entities.SkillParameter.Ability.FixedAttackByPoison:	// 毒ダメージ
					return new FixedAttackAbilityCommand(true);
				case Entities.SkillParameter.Ability.RatioAttack:			// 残りHP比例ダメージ
					return new RatioAttackAbilityCommand();
				case Entities.SkillParameter.Ability.CurePowerAttack:		// 浄化力依存物理攻撃
					return new CurePowerAttackAbilityCommand();

				// 回復
				case Entities.SkillParameter.Ability.Heal:					// 回復
					return new HealAbilityCommand();
				case Entities.SkillParameter.Ability.HealForReRaise:		// 身代わり回復
					return new HealForReRaiseAbilityCommand();
				case Entities.SkillParameter.Ability.CureRecast:			// リキャスト回復
					return new CureRecastAbilityCommand();

				// ディスペル
				case Entities.SkillParameter.Ability.DispelDebuff:			// デバフ系ディスペル
					// The dispels pass AbilityType.Debuff or AbilityType.Buff, not the
					// DispelDebuff or DispelBuff values that AbilityTypes reports.
					// DispelExtraStatusCommand tests only for Buff, so any other value selects its
					// debuff list.
					return new DispelExtraStatusCommand(AbilityType.Debuff);
				case Entities.SkillParameter.Ability.DispelBuff:			// バフ系ディスペル
					return new DispelExtraStatusCommand(AbilityType.Buff);
				case Entities.SkillParameter.Ability.DispelBind:			// 拘束ディスペル
					return new DispelBindCommand();
				case Entities.SkillParameter.Ability.DispelStun:			// 気絶力ディスペル
					return new DispelStunCommand();

				// 付加効果
				case Entities.SkillParameter.Ability.AttackUp:
				case Entities.SkillParameter.Ability.CurePowerUp:
				case Entities.SkillParameter.Ability.SpeedUp:
				case Entities.SkillParameter.Ability.LifePointUp:
				case Entities.SkillParameter.Ability.ResistUp:
				case Entities.SkillParameter.Ability.AttackDown:
				case Entities.SkillParameter.Ability.CurePowerDown:
				case Entities.SkillParameter.Ability.SpeedDown:
				case Entities.SkillParameter.Ability.ResistExtraStatus:
				case Entities.SkillParameter.Ability.ResistStun:
				
				case Entities.SkillParameter.Ability.Poison:
				case Entities.SkillParameter.Ability.Stun:
				case Entities.SkillParameter.Ability.Sleep:
				case Entities.SkillParameter.Ability.Silence:
				case Entities.SkillParameter.Ability.Barrier:
				case Entities.SkillParameter.Ability.Bind:
				case Entities.SkillParameter.Ability.AddAbility:
				case Entities.SkillParameter.Ability.AttackCountUp:

				
				case Entities.SkillParameter.Ability.ResistBind:
				case Entities.SkillParameter.Ability.ResistPoison:
				case Entities.SkillParameter.Ability.ResistAttackDown:
				case Entities.SkillParameter.Ability.ResistCurePowerDown:
				case Entities.SkillParameter.Ability.ResistActiveSpeedDown:
				case Entities.SkillParameter.Ability.ResistSilence:
				case Entities.SkillParameter.Ability.CriticalPossibilityUp:
				case Entities.SkillParameter.Ability.CriticalDamageUp:
				case Entities.SkillParameter.Ability.AddAttackCount:
				case Entities.SkillParameter.Ability.ReflectCurePowerAttack:
				case Entities.SkillParameter.Ability.ReflectAttack:
				case Entities.SkillParameter.Ability.ReRaise:
				case Entities.SkillParameter.Ability.AttackThroughBarrier:
				case Entities.SkillParameter.Ability.CurePowerAttackThroughBarrier:
				case Entities.SkillParameter.Ability.ResistCurePowerAttack:
				case Entities.SkillParameter.Ability.ResistAttack:
				case Entities.SkillParameter.Ability.ExpandWeakness:
					// The command keeps the ability value and switches on it again, in
					// GetExtraStatus to build the matching status and in GetAbilityType to
					// classify it.
					return new AddedExtraStatusAbiliityCommand(ability);

				// 特殊スキル
				case Entities.SkillParameter.Ability.ReplaceSkill:
					return new ReplaceAbilityCommand();
			}
			return null;
		}
	}
}
