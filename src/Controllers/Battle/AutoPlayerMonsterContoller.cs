/*
 * Automates one player monster's skill choices in battle. A caller invokes the public Think
 * methods; each first passes CanThink, then picks a usable skill of one ability category whose
 * battlefield condition holds, fires it through the team's shared skill controller via UseSkill,
 * and returns whether it acted. Targets prefer the enemy controller's manually selected normal
 * target and otherwise come from ThinkTarget's element-based choice. The constructor hooks the
 * monster's onTargetSelect so the same targeting feeds target requests while auto mode is on.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniLinq;

namespace Selririx.Moefan.Controllers.Battle
{
	public class AutoPlayerMonsterContoller : object
	{
		private PlayerMonsterController playerMonsterController;
		private PlayerTeamController playerTeamController;
		private EnemyTeamController enemyTeamContoller;
		private bool isAutoMode;
		public AutoPlayerMonsterContoller(PlayerMonsterController playerMonsterController, PlayerTeamController playerTeamController, EnemyTeamController enemyTeamContoller)
		{
			this.playerMonsterController = playerMonsterController;
			this.playerTeamController = playerTeamController;
			this.enemyTeamContoller = enemyTeamContoller;
			// Registers OnTargetSelect so the monster asks this object for a target; the handler
			// yields a monster only while isAutoMode is set.
			this.playerMonsterController.GetMonster().onTargetSelect += new System.Func<BattleMonster, BattleMonster>(this.OnTargetSelect);
		}
		public void SetAutoMode(bool isAutoMode)
		{
			this.isAutoMode = isAutoMode;
		}
		/// <summary>
		/// With auto mode off this returns null and leaves the choice to others; in auto mode a
		/// manually selected enemy wins, else ThinkTarget picks using the asking monster's own
		/// element.
		/// </summary>
		private BattleMonster OnTargetSelect(BattleMonster battleMonster)
		{
			if (this.isAutoMode)
			{
				EnemyBattleMonster selectedNormalTargetMonster = this.enemyTeamContoller.GetSelectedNormalTargetMonster();
				if (selectedNormalTargetMonster != null)
				{
					return selectedNormalTargetMonster;
				}
				Element element = battleMonster.Param.Element;
				return this.ThinkTarget(element);
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Tries usable self-targeted heal skills in list order; Exists stops at the first delegate
		/// returning true, so at most one heal fires per call.
		/// </summary>
		public bool ThinkHeal()
		{
			if (!this.CanThink())
			{
				return false;
			}
			PlayerBattleMonster monster = this.playerMonsterController.GetMonster();
			PlayerMonsterTeam playerTeam = this.playerTeamController.GetPlayerTeam();
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			List<BattleSkill> list = skills.Filter((BattleSkill l) => l.CanUse() && this.HasHeal(l.Skill));
			return list.Exists(delegate(BattleSkill healSkill)
			{
				// Starts from the monster's cure power and scales it by each Heal parameter's
				// power through Rate; several Heal parameters compound, each applied to the
				// previous result.
				long curePoint = monster.Param.CurePower;
				healSkill.Skill.skillParameters.ForEach(delegate(SkillParameter l)
				{
					if (l.GetAbility() == Models.Entities.SkillParameter.Ability.Heal)
					{
						curePoint = new Selririx.Moefan.Utils.Rate((int)l.power).convert(curePoint);
					}
				});
				// Heals when the team's missing life covers the expected heal, e.g. max 1000, life
				// 700, cure 250: missing 300 >= 250, so the skill is used.
				long num = playerTeam.MaxLifePoint - playerTeam.LifePoint;
				if (num >= curePoint)
				{
					this.UseSkill(healSkill, null);
					return true;
				}
				// Otherwise still heals at 15% life or below, e.g. 140 / 1000 = 0.14.
				float num2 = (float)playerTeam.LifePoint / playerTeam.MaxLifePoint;
				if (num2 <= 0.15f)
				{
					this.UseSkill(healSkill, null);
					return true;
				}
				return false;
			});
		}
		/// <summary>
		/// Uses the first usable self-targeted cure recast skill only when at least a quarter of
		/// the team's unlocked skills are recasting.
		/// </summary>
		public bool ThinkCureRecast()
		{
			if (!this.CanThink())
			{
				return false;
			}
			PlayerMonsterTeam playerTeam = this.playerTeamController.GetPlayerTeam();
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			Option<BattleSkill> option = skills.FindOption((BattleSkill l) => l.CanUse() && this.HasCureRecast(l.Skill));
			if (option.IsDefined())
			{
				BattleSkill battleSkill = option.Get();
				// num counts unlocked skills while num2 counts every skill with Recast above zero;
				// e.g. 3 of 12 gives 0.25 and passes. With num at zero the float ratio is infinity
				// (passes) when any skill recasts and NaN (fails) when none do.
				int num = playerTeam.GetMonsters().Sum((PlayerBattleMonster l) => l.Skills.Count((BattleSkill ll) => ll.Skill.IsUnlocked()));
				int num2 = playerTeam.GetMonsters().Sum((PlayerBattleMonster l) => l.Skills.Count((BattleSkill ll) => ll.Recast > 0));
				float num3 = (float)num2 / num;
				if (num3 >= 0.25f)
				{
					this.UseSkill(battleSkill, null);
					return true;
				}
			}
			return false;
		}
		public bool ThinkDispelDebuff()
		{
			if (!this.CanThink())
			{
				return false;
			}
			PlayerMonsterTeam playerTeam = this.playerTeamController.GetPlayerTeam();
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			// Skills with DispelBindCommand get key -1 and sort ahead of the rest (key 1), so bind
			// removal is tried first; OrderBy is stable, so list order holds within each group.
			List<BattleSkill> list = ((IEnumerable<BattleSkill>)(from l in ListExtensions.Filter<BattleSkill>(skills, (BattleSkill l) => l.CanUse() && this.HasDispelDebuff(l.Skill))
				orderby (!l.Skill.HasAbilityCommand(typeof(DispelBindCommand))) ? 1 : -1
				select l)).ToList<BattleSkill>();
			if (list.Count > 0)
			{
				BattleSkill battleSkill = null;
				using (List<BattleSkill>.Enumerator enumerator = list.GetEnumerator())
				{
					BattleSkill dispelDebuffSkill;
					while (enumerator.MoveNext())
					{
						dispelDebuffSkill = enumerator.Current;
						// A skill qualifies only if some active team status is one it can remove:
						// bind statuses via DispelBindCommand, debuff statuses via
						// DispelExtraStatusCommand.
						bool flag = playerTeam.GetEnableExtraStatus().Exists(delegate(ExistentExtraStatus l)
						{
							return (dispelDebuffSkill.Skill.HasAbilityCommand(typeof(DispelBindCommand)) && DispelBindCommand.CanDispel(l.ExtraStatus.GetType())) || (dispelDebuffSkill.Skill.HasAbilityCommand(typeof(DispelExtraStatusCommand)) && DispelExtraStatusCommand.CanDispel(AbilityType.Debuff, l.ExtraStatus.GetType()));
						});
						if (flag)
						{
							battleSkill = dispelDebuffSkill;
							break;
						}
					}
				}
				if (battleSkill != null)
				{
					this.UseSkill(battleSkill, null);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Uses the first usable enemy-targeted dispel-buff skill only if a living enemy carries a
		/// buff that DispelExtraStatusCommand can remove; dead enemies are ignored.
		/// </summary>
		public bool ThinkDispelBuff()
		{
			if (!this.CanThink())
			{
				return false;
			}
			EnemyMonsterTeam enemyTeam = this.enemyTeamContoller.GetEnemyTeam();
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			Option<BattleSkill> option = skills.FindOption((BattleSkill l) => l.CanUse() && this.HasDispelBuff(l.Skill));
			if (option.IsDefined())
			{
				BattleSkill battleSkill = option.Get();
				bool flag = enemyTeam.GetMonsters().Filter((EnemyBattleMonster l) => l.IsAlive()).Exists(delegate(EnemyBattleMonster l)
				{
					return l.GetEnableExtraStatus().Exists((ExistentExtraStatus ll) => DispelExtraStatusCommand.CanDispel(AbilityType.Buff, ll.ExtraStatus.GetType()));
				});
				if (flag)
				{
					this.UseSkill(battleSkill, null);
					return true;
				}
			}
			return false;
		}
		public bool ThinkDebuff()
		{
			if (!this.CanThink())
			{
				return false;
			}
			EnemyMonsterTeam enemyTeam = this.enemyTeamContoller.GetEnemyTeam();
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			List<BattleSkill> list = skills.Filter((BattleSkill l) => l.CanUse() && this.HasDebuff(l.Skill));
			return list.Exists(delegate(BattleSkill debuffSkill)
			{
				// A skill counts as a stun skill if any parameter is Stun; that decides which
				// resistance excludes an enemy below.
				bool isStunSkill = debuffSkill.Skill.skillParameters.Exists((SkillParameter l) => l.GetAbility() == Models.Entities.SkillParameter.Ability.Stun);
				// Keeps living enemies without the matching resistance: ResistStunStatus for stun
				// skills, ResistDebuffStatus for other debuffs.
				List<EnemyBattleMonster> list2 = enemyTeam.GetMonsters().Filter((EnemyBattleMonster l) => l.IsAlive()).FilterNot((EnemyBattleMonster l) => l.GetEnableExtraStatus().Exists((ExistentExtraStatus ll) => (!isStunSkill) ? (ll.ExtraStatus == typeof(ResistDebuffStatus)) : (ll.ExtraStatus == typeof(ResistStunStatus))));
				// Targeted debuffs go to the remaining enemy with the highest attack power;
				// untargeted ones fire if any candidate remains. With no candidates Exists moves
				// on to the next skill.
				if (debuffSkill.Skill.NeedTarget())
				{
					Option<EnemyBattleMonster> option = (from l in list2
					orderby l.Param.AttackPower descending
					select l).ToList<EnemyBattleMonster>().FirstOption<EnemyBattleMonster>();
					if (option.IsDefined())
					{
						this.UseSkill(debuffSkill, option.Get());
						return true;
					}
				}
				else if (list2.Count > 0)
				{
					this.UseSkill(debuffSkill, null);
					return true;
				}
				return false;
			});
		}
		public bool ThinkBuff()
		{
			if (!this.CanThink())
			{
				return false;
			}
			PlayerMonsterTeam playerTeam = this.playerTeamController.GetPlayerTeam();
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			List<BattleSkill> list = skills.Filter((BattleSkill l) => l.CanUse() && this.HasBuff(l.Skill));
			return list.Exists(delegate(BattleSkill buffSkill)
			{
				List<ExistentExtraStatus> extraStatusList = playerTeam.GetEnableExtraStatus();
				// flag is true when every buff parameter is already active on the team with the
				// same ability and element; non-buff parameters count as met. The skill fires only
				// when at least one of its buffs is missing.
				bool flag = buffSkill.Skill.skillParameters.TrueForAll(delegate(SkillParameter l)
				{
					bool flag2 = AbilityTypes.GetAbilityType(l.GetAbility()) == AbilityType.Buff;
					return !flag2 || extraStatusList.Exists(delegate(ExistentExtraStatus ll)
					{
						AbilityParameter abilityParameter = ll.AbilityParameter;
						return l.GetAbility() == abilityParameter.Ability && l.GetElement() == abilityParameter.Element;
					});
				});
				if (!flag)
				{
					this.UseSkill(buffSkill, null);
					return true;
				}
				return false;
			});
		}
		/// <summary>
		/// Fires the first usable add-ability skill with no further condition.
		/// </summary>
		public bool ThinkAddAbility()
		{
			if (!this.CanThink())
			{
				return false;
			}
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			Option<BattleSkill> option = skills.FindOption((BattleSkill l) => l.CanUse() && this.HasAddAbility(l.Skill));
			if (option.IsDefined())
			{
				BattleSkill skill = option.Get();
				this.UseSkill(skill, null);
				return true;
			}
			return false;
		}
		public bool ThinkAttack()
		{
			if (!this.CanThink())
			{
				return false;
			}
			List<BattleSkill> skills = this.playerMonsterController.GetMonster().Skills;
			Option<BattleSkill> option = skills.FindOption((BattleSkill l) => l.CanUse() && this.HasAttack(l.Skill));
			if (option.IsDefined())
			{
				BattleSkill battleSkill = option.Get();
				if (battleSkill.Skill.NeedTarget())
				{
					// HasAttack already required a non-self attack parameter, so this lookup finds
					// one for any skill that reached here; a null element falls back to
					// Element.None's name before conversion.
					Option<string> option2 = ListExtensions.Filter<SkillParameter>(battleSkill.Skill.skillParameters, (SkillParameter l) => AbilityTypes.GetAbilityType(l.GetAbility()) == AbilityType.Attack && !l.IsSelfTarget())
					.Map<SkillParameter, string>((SkillParameter l) => l.element).FirstOption<string>();
					if (option2.IsDefined())
					{
						string text = option2.Get();
						text = (text ?? Element.None.ToString());
						BattleMonster target = this.ThinkTarget(Selririx.Moefan.Models.Elements.GetElement(text));
						this.UseSkill(battleSkill, target);
						return true;
					}
				}
				else
				{
					this.UseSkill(battleSkill, null);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Among living enemies sorted by current life ascending, takes the lowest-life one the
		/// element is enhanced against, else the lowest not weakened against, else the lowest
		/// overall; null when none are alive.
		/// </summary>
		private BattleMonster ThinkTarget(Element element)
		{
			EnemyMonsterTeam enemyTeam = this.enemyTeamContoller.GetEnemyTeam();
			List<EnemyBattleMonster> list = (from l in enemyTeam.GetMonsters().OrderBy((EnemyBattleMonster l) => l.CurrentLifePoint)
			where l.IsAlive()
			select l).ToList<EnemyBattleMonster>();
			Option<EnemyBattleMonster> option = list.FindOption((EnemyBattleMonster l) => Selririx.Moefan.Models.Elements.IsEnhanced(element, l.Param.Element));
			if (!option.IsDefined())
			{
				option = list.FilterNot((EnemyBattleMonster l) => Selririx.Moefan.Models.Elements.IsWeaken(element, l.Param.Element)).FirstOption<EnemyBattleMonster>();
				if (!option.IsDefined())
				{
					option = list.FirstOption<EnemyBattleMonster>();
				}
			}
			if (option.IsDefined())
			{
				return option.Get();
			}
			return null;
		}
		/// <summary>
		/// Blocks every Think method while the controller is penalized, the monster is bound or
		/// silenced, or no enemy is alive.
		/// </summary>
		private bool CanThink()
		{
			PlayerBattleMonster monster = this.playerMonsterController.GetMonster();
			EnemyMonsterTeam enemyTeam = this.enemyTeamContoller.GetEnemyTeam();
			return !this.playerMonsterController.IsPenalized && !monster.IsBind() && !monster.IsSilence() && enemyTeam.GetMonsters().Exists((EnemyBattleMonster l) => l.IsAlive());
		}
		/// <summary>
		/// A passed target is replaced by the manually selected normal target when one exists; a
		/// null target stays null, so untargeted skills are not redirected.
		/// </summary>
		private void UseSkill(BattleSkill skill, BattleMonster target = null)
		{
			PlayerBattleMonster monster = this.playerMonsterController.GetMonster();
			if (target != null)
			{
				EnemyBattleMonster selectedNormalTargetMonster = this.enemyTeamContoller.GetSelectedNormalTargetMonster();
				if (selectedNormalTargetMonster != null)
				{
					target = selectedNormalTargetMonster;
				}
			}
			this.playerTeamController.playerAllSkillController.UseSkill(skill, monster, target);
		}
		private bool HasHeal(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, false, AbilityType.Heal);
		}
		private bool HasCureRecast(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, false, AbilityType.CureRecast);
		}
		private bool HasDispelBuff(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, true, AbilityType.DispelBuff);
		}
		private bool HasDispelDebuff(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, false, AbilityType.DispelDebuff);
		}
		private bool HasBuff(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, false, AbilityType.Buff);
		}
		private bool HasDebuff(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, true, AbilityType.Debuff);
		}
		private bool HasAttack(UserSkill userSkill)
		{
			return this.HasAbility(userSkill, true, AbilityType.Attack);
		}
		/// <summary>
		/// Requires every parameter to be a self-targeted AddAbility; TrueForAll on an empty
		/// parameter list returns true.
		/// </summary>
		private bool HasAddAbility(UserSkill userSkill)
		{
			return userSkill.skillParameters.TrueForAll((SkillParameter ll) => ll.IsSelfTarget() && ll.GetAbility() == Models.Entities.SkillParameter.Ability.AddAbility);
		}
		/// <summary>
		/// forOtherTeam decides whether the matching parameter must target the other side or the
		/// monster's own side; one matching parameter is enough.
		/// </summary>
		private bool HasAbility(UserSkill userSkill, bool forOtherTeam, AbilityType abilityType)
		{
			return userSkill.skillParameters.Exists(delegate(SkillParameter ll)
			{
				bool flag = false;
				if (forOtherTeam)
				{
					flag = !ll.IsSelfTarget();
				}
				else
				{
					flag = ll.IsSelfTarget();
				}
				return flag && AbilityTypes.GetAbilityType(ll.GetAbility()) == abilityType;
			});
		}
	}
}
