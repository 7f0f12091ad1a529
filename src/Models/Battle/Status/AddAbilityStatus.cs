/*
 * Gives a monster an extra skill granted by another skill, without changing any stats. The
 * granting parameter's power holds the id of the granted skill, which GetAdditionalSkill looks up
 * among the skills of the parent skill owner's whole team, or of the owner alone when it has no
 * team. Setting and CanWork both depend on that lookup, and report invisible or false when it
 * finds nothing.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class AddAbilityStatus : ExtraStatusBase
	{
		private BattleSkill addAbilitySkill;

		private SkillParameter addAbilitySkillParameter;

		public AddAbilityStatus(BattleSkill parentSkill, SkillParameter addAbilitySkillParameter)
		{
			this.addAbilitySkill = parentSkill;
			this.addAbilitySkillParameter = addAbilitySkillParameter;
		}

		/// <summary>
		/// Leaves the correction unchanged; the status only carries the link to the granted skill.
		/// </summary>
		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		/// <summary>
		/// Never matches another status, so any number of these can be active at once.
		/// </summary>
		public override bool IsDuplicate(ExtraStatus extraStatus)
		{
			return false;
		}

		/// <summary>
		/// Invisible when no skill is found or the granting parameter's effectPattern is the text
		/// None; otherwise shown as an attack buff whose icon comes from the granted skill's
		/// iconPattern, parsed as a number, so a non-numeric pattern throws.
		/// </summary>
		public override ExtraStatusSetting Setting()
		{
			BattleSkill additionalSkill = this.GetAdditionalSkill();
			if (additionalSkill != null)
			{
				bool flag = this.addAbilitySkillParameter.effectPattern == "None";
				if (flag)
				{
					return ExtraStatusSetting.CreateInvisible();
				}
				long pattern = long.Parse(additionalSkill.Skill.iconPattern);
				return ExtraStatusSetting.CreateAttackBuff(pattern, additionalSkill.Skill.name);
			}
			return ExtraStatusSetting.CreateInvisible();
		}

		public BattleSkill GetParentSkill()
		{
			return this.addAbilitySkill;
		}

		/// <summary>
		/// Fails when the granted skill is missing or a given skill id differs from the parent
		/// skill's id. For a player team and player monster, every AddAbility parameter of the
		/// parent skill must meet its condition, and then every parameter of the granted skill must
		/// pass CanWork for the given condition type.
		/// </summary>
		public bool CanWork(Option<BattleObject> team, BattleMonster monster, SkillWorkCondition.ConditionType conditionType, Option<long> skillId)
		{
			BattleSkill additionalSkill = this.GetAdditionalSkill();
			if (additionalSkill != null)
			{
				if (skillId.IsDefined() && skillId.Get() != this.addAbilitySkill.Skill.id)
				{
					return false;
				}
				if (team.IsDefined())
				{
					BattleObject battleObject = team.Get();
					if (battleObject is PlayerMonsterTeam && monster is PlayerBattleMonster)
					{
						bool flag = this.GetParentSkill().Skill.skillParameters.Filter((SkillParameter l) => l.GetAbility() == SkillParameter.Ability.AddAbility).TrueForAll((SkillParameter l) => l.skillWorkCondition == null || l.skillWorkCondition.CanUseSKill(battleObject as PlayerMonsterTeam, monster as PlayerBattleMonster));
						if (!flag)
						{
							return false;
						}
					}
				}
				return additionalSkill.Skill.skillParameters.TrueForAll((SkillParameter l) => l.skillWorkCondition == null || l.skillWorkCondition.CanWork(monster, conditionType, skillId));
			}
			return false;
		}

		public BattleSkill GetAdditionalSkill()
		{
			List<BattleSkill> allAdditionalSkills = new List<BattleSkill>();
			BattleMonster monster = this.addAbilitySkill.BattleMonster;
			if (monster.IsPlayer() && monster.GetTeam().IsDefined())
			{
				List<PlayerBattleMonster> monsters = (monster.GetTeam().Get() as PlayerMonsterTeam).GetMonsters();
				monsters.ForEach(delegate(PlayerBattleMonster ll)
				{
					allAdditionalSkills.AddRange(ll.AllSkills);
				});
			}
			else if (monster.IsEnemy() && monster.GetTeam().IsDefined())
			{
				List<EnemyBattleMonster> monsters2 = (monster.GetTeam().Get() as EnemyMonsterTeam).GetMonsters();
				monsters2.ForEach(delegate(EnemyBattleMonster ll)
				{
					allAdditionalSkills.AddRange(ll.AllSkills);
				});
			}
			else
			{
				allAdditionalSkills.AddRange(monster.AllSkills);
			}
			// Prefers the granted skill owned by the same monster as the parent skill, then falls
			// back to the first skill with that id on the team, or null.
			BattleSkill battleSkill = allAdditionalSkills.Find((BattleSkill ll) => ll.BattleMonster.Id() == monster.Id() && ll.Skill.id == this.addAbilitySkillParameter.power);
			if (battleSkill != null)
			{
				return battleSkill;
			}
			return allAdditionalSkills.Find((BattleSkill ll) => ll.Skill.id == this.addAbilitySkillParameter.power);
		}
	}
}
