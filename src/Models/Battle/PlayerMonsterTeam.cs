/*
 * Pools the life of a player's battle monsters into one shared life total and acts for the whole
 * team in battle. The constructor takes the first monster as leader, hooks each monster's
 * stat-correction, resist, damage and recover events back to this team, and sums every monster's
 * corrected max life into LifePoint and MaxLifePoint. Damage and healing taken through any member
 * land on that shared total and raise onChangeLifePoint. A member's stat correction starts from
 * its base stats, then has the leader skill, the team-wide food abilities and the monster's own
 * food abilities layered on in turn. Status effects are queried, accepted and dispelled by fanning
 * out to the members.
 */
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace Selririx.Moefan.Models.Battle
{
	public class PlayerMonsterTeam : MonsterTeamBase<PlayerBattleMonster>
	{
		/// <summary>
		/// Starts with an empty handler so raising it never needs a null check.
		/// </summary>
		public event Action<long> onChangeLifePoint = delegate(long i)
		{
		};

		/// <summary>
		/// Backing store for LifePoint, held in an EncryptLong and read or written only through its
		/// Value.
		/// </summary>
		private EncryptLong lifePointTemp = new EncryptLong();

		public long LifePoint
		{
			get
			{
				return this.lifePointTemp.Value;
			}
			set
			{
				this.lifePointTemp.Value = value;
			}
		}

		private EncryptLong maxLifePointTemp = new EncryptLong();

		public long MaxLifePoint
		{
			get
			{
				return this.maxLifePointTemp.Value;
			}
			set
			{
				this.maxLifePointTemp.Value = value;
			}
		}

		/// <summary>
		/// First monster of the list given to the constructor; its leader skill drives
		/// ApplyLeaderSkill and GetChainTimeBonus, and it owns the BattleSkill built for each
		/// leader skill ability.
		/// </summary>
		private PlayerBattleMonster leader;

		private UserMonsterFoodAbilities userMonsterFoodAbilities;

		private Option<UserSkill> leaderSkill;

		/// <summary>
		/// Only SetChainSkill and GetChainSkill touch this field.
		/// </summary>
		private ChainSkill chainSkill;

		/// <summary>
		/// The monster list must not be empty, since index 0 becomes the leader. Handlers are
		/// attached and each monster is given this team before ResetLifePoint computes life from
		/// the monsters' corrected parameters.
		/// </summary>
		public PlayerMonsterTeam(List<PlayerBattleMonster> monsters, UserMonsterFoodAbilities userMonsterFoodAbilities) : base(monsters)
		{
			this.leader = this.GetMonsters()[0];
			this.leaderSkill = this.leader.Param.LeaderSkill;
			this.userMonsterFoodAbilities = userMonsterFoodAbilities;
			this.GetMonsters().ForEach(delegate(PlayerBattleMonster m)
			{
				m.onApplyExtraStatus += new Func<PlayerBattleMonster, MonsterParameterCorrection>(this.onMonsterApplyExtraStatus);
				m.onGetResistExtraStatus += new Action<List<ExtraStatus>, PlayerBattleMonster>(this.onMonsterGetResistExtraStatus);
				// Damage taken by any member is routed to the team total; this handler does not
				// change the member's own life.
				m.onReceiveDamage += delegate(BattleObject target, int damage)
				{
					this.ReceiveDamage(target, damage);
				};
				m.onReceiveRecover += new Func<BattleObject, RecoverPower, RecoverResult>(this.ReceiveRecover);
				m.SetPlayerMonsterTeam(this);
			});
			this.ResetLifePoint();
		}

		/// <summary>
		/// Sets both LifePoint and MaxLifePoint to the sum of every member's max life after its
		/// extra-status correction. Example: corrected max lives of 1200, 900 and 1500 give 3600
		/// for both. Any damage taken so far is wiped, which OnContinue relies on to refill the
		/// team.
		/// </summary>
		private void ResetLifePoint()
		{
			this.LifePoint = 0L;
			this.GetMonsters().ForEach(delegate(PlayerBattleMonster m)
			{
				MonsterParameterCorrection monsterParameterCorrection = m.ApplyExtraStatus();
				BattleMonsterParameter battleMonsterParameter = monsterParameterCorrection.Apply(m.GetParameter());
				this.LifePoint += battleMonsterParameter.MaxLifePoint;
			});
			this.MaxLifePoint = this.LifePoint;
		}

		/// <summary>
		/// Gathers the active statuses of every member, skipping any already in the list by ==, so
		/// a status shared by several members appears once and first-seen order is kept.
		/// </summary>
		public override List<ExistentExtraStatus> GetEnableExtraStatus()
		{
			List<ExistentExtraStatus> list = new List<ExistentExtraStatus>();
			foreach (PlayerBattleMonster current in this.GetMonsters())
			{
				foreach (ExistentExtraStatus current2 in current.GetEnableExtraStatus())
				{
					if (!list.Exists((ExistentExtraStatus l) => l == current2))
					{
						list.Add(current2);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds a team-level parameter from the shared life totals with defense fixed at 0.
		/// Resists are merged from each member's correction, taken straight from
		/// onMonsterApplyExtraStatus; the first member to list an element wins and later entries
		/// for that element are skipped.
		/// </summary>
		public override BattleMonsterParameter GetParameter()
		{
			BattleMonsterParameter parameter = new BattleMonsterParameter();
			parameter.DefensePoint = 0L;
			parameter.LifePoint = this.LifePoint;
			parameter.MaxLifePoint = this.MaxLifePoint;
			this.GetMonsters().ForEach(delegate(PlayerBattleMonster m)
			{
				MonsterParameterCorrection monsterParameterCorrection = this.onMonsterApplyExtraStatus(m);
				List<MonsterElementResist> list = monsterParameterCorrection.resist.FilterNot((MonsterElementResist l) => parameter.Resist.Exists((MonsterElementResist ll) => ll.Element == l.Element));
				parameter.Resist.AddRange(list);
			});
			return parameter;
		}

		/// <summary>
		/// Only the shared total decides this; individual members' state is not checked.
		/// </summary>
		public override bool IsAlive()
		{
			return this.LifePoint > 0L;
		}

		public override void ReceiveDamage(BattleObject target, int damage)
		{
			// Subtracts and floors at 0 so life never goes negative; e.g. 300 life taking 500
			// damage leaves 0.
			this.LifePoint = (long)Mathf.Max((float)(this.LifePoint - (long)damage), 0f);
			this.onChangeLifePoint(this.LifePoint);
		}

		public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
		{
			// Sums every value in the recover power, caps the new life at MaxLifePoint, and
			// reports the full uncapped sum with all members as targets. Example: 3000 of 3600
			// life healed by 400 and 500 ends at 3600, but the result still carries 900.
			int num = 0;
			foreach (int current in recoverPower.GetRecoverPower())
			{
				num += current;
			}
			this.LifePoint = (long)Mathf.Min((float)(this.LifePoint + (long)num), (float)this.MaxLifePoint);
			this.onChangeLifePoint(this.LifePoint);
			return new RecoverResult(num, (from e in this.GetMonsters()
			select (BattleMonster)e).ToList<BattleMonster>());
		}

		/// <summary>
		/// Passes the recast recovery to every member, dead or alive, and merges the targets each
		/// returns into one result.
		/// </summary>
		public override RecoverRecastResult ReceiveRecoverRecast(BattleObject target, int recoverPower, Element element)
		{
			RecoverRecastResult result = new RecoverRecastResult(recoverPower, new List<BattleMonster>());
			this.GetMonsters().ForEach(delegate(PlayerBattleMonster l)
			{
				result.Merge(l.ReceiveRecoverRecast(target, recoverPower, element).Targets);
			});
			return result;
		}

		/// <summary>
		/// If an IsDuplicate match is already active on the team and CanResist is false for the
		/// incoming status, the existing entry only has its EffectCount raised to the larger of the
		/// two and nothing is accepted. Otherwise each living member is offered the status, and
		/// those that return a non-empty acceptance list are returned.
		/// </summary>
		public override List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus)
		{
			List<ExtraStatusAcceptable> list = new List<ExtraStatusAcceptable>();
			List<ExistentExtraStatus> enableExtraStatus = this.GetEnableExtraStatus();
			Option<ExistentExtraStatus> option = enableExtraStatus.FindOption((ExistentExtraStatus l) => extraStatus.ExtraStatus.IsDuplicate(l.ExtraStatus));
			if (option.IsDefined() && !this.CanResist(extraStatus))
			{
				int effectCount = option.Get().EffectCount;
				if (extraStatus.EffectCount > effectCount)
				{
					option.Get().EffectCount = extraStatus.EffectCount;
				}
				return new List<ExtraStatusAcceptable>();
			}
			foreach (PlayerBattleMonster current in this.GetMonsters())
			{
				if (current.IsAlive())
				{
					List<ExtraStatusAcceptable> list2 = current.Accept(extraStatus);
					if (!list2.IsEmpty<ExtraStatusAcceptable>())
					{
						list.Add(current);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Dispels from every living member and returns all of them, whether or not each one had
		/// the status.
		/// </summary>
		public override List<ExtraStatusAcceptable> Dispel(ExistentExtraStatus extraStatus)
		{
			List<ExtraStatusAcceptable> list = new List<ExtraStatusAcceptable>();
			foreach (PlayerBattleMonster current in this.GetMonsters())
			{
				if (current.IsAlive())
				{
					current.Dispel(extraStatus);
					list.Add(current);
				}
			}
			return list;
		}

		/// <summary>
		/// Removes from living members every active status whose runtime type equals t exactly, so
		/// subclasses are not matched, and returns one entry per group of IsDuplicate matches.
		/// </summary>
		public override List<ExistentExtraStatus> DispelByType(Type t)
		{
			List<ExistentExtraStatus> list = new List<ExistentExtraStatus>();
			foreach (PlayerBattleMonster current in this.GetMonsters())
			{
				if (current.IsAlive())
				{
					List<ExistentExtraStatus> list2 = current.GetEnableExtraStatus().Filter((ExistentExtraStatus e) => e.ExtraStatus.GetType() == t);
					foreach (ExistentExtraStatus current2 in list2)
					{
						current.Dispel(current2);
						bool flag = list.Exists((ExistentExtraStatus l) => l.ExtraStatus.IsDuplicate(current2.ExtraStatus));
						if (!flag)
						{
							list.Add(current2);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Starts from the member's base attack, cure, speed and element with attackCount 1, then
		/// passes the correction through the leader skill, the team food abilities and the self
		/// food abilities in that order, each step taking the previous result.
		/// </summary>
		private MonsterParameterCorrection onMonsterApplyExtraStatus(PlayerBattleMonster monster)
		{
			MonsterParameterCorrection monsterParameterCorrection = new MonsterParameterCorrection();
			monsterParameterCorrection.originalParameter = new MonsterOriginalParameter();
			monsterParameterCorrection.originalParameter.attackCount = 1;
			monsterParameterCorrection.originalParameter.attackPower = monster.Param.AttackPower;
			monsterParameterCorrection.originalParameter.curePower = monster.Param.CurePower;
			monsterParameterCorrection.originalParameter.speed = monster.Param.Speed;
			monsterParameterCorrection.originalParameter.element = monster.Param.Element;
			monsterParameterCorrection = this.ApplyLeaderSkill(monsterParameterCorrection, monster, this.leaderSkill);
			monsterParameterCorrection = this.userMonsterFoodAbilities.ApplyExtraStatusForSelfTeam(monsterParameterCorrection, this, monster);
			return this.userMonsterFoodAbilities.ApplyExtraStatusForSelf(monsterParameterCorrection, this, monster);
		}

		/// <summary>
		/// Appends only the resist-type statuses from the team-wide and the self food abilities to
		/// the caller's list, filling it in place.
		/// </summary>
		private void onMonsterGetResistExtraStatus(List<ExtraStatus> extraStatusList, PlayerBattleMonster monster)
		{
			this.userMonsterFoodAbilities.GetExtraStatusForSelfTeam(this, monster).Filter((ExtraStatus l) => l is ResistExtraStatusBase).ForEach(delegate(ExtraStatus l)
			{
				extraStatusList.Add(l);
			});
			this.userMonsterFoodAbilities.GetExtraStatusForSelf(this, monster).Filter((ExtraStatus l) => l is ResistExtraStatusBase).ForEach(delegate(ExtraStatus l)
			{
				extraStatusList.Add(l);
			});
		}

		/// <summary>
		/// Only an unlocked leader skill counts. Each of its parameters whose work condition is
		/// absent or met for this monster is turned into a command, and only
		/// AddedExtraStatusAbiliityCommand results contribute, their extra status applied on top of
		/// the correction so far.
		/// </summary>
		private MonsterParameterCorrection ApplyLeaderSkill(MonsterParameterCorrection b, PlayerBattleMonster monster, Option<UserSkill> leaderSkill)
		{
			leaderSkill.Filter((UserSkill l) => l.IsUnlocked()).Each(delegate(UserSkill l)
			{
				l.skillParameters.ForEach(delegate(SkillParameter sp)
				{
					if (sp.skillWorkCondition == null || sp.skillWorkCondition.CanUseSKill(this, monster))
					{
						AbilityCommand abilityCommand = AbilityCommandCreator.Create(sp.GetAbility());
						if (abilityCommand != null && abilityCommand is AddedExtraStatusAbiliityCommand)
						{
							AddedExtraStatusAbiliityCommand addedExtraStatusAbiliityCommand = abilityCommand as AddedExtraStatusAbiliityCommand;
							ExtraStatus extraStatus = addedExtraStatusAbiliityCommand.GetExtraStatus(AbilityParameters.CreateFromSkillParameter(this, new BattleSkill(this.leader, l), sp, this));
							b = extraStatus.Apply(b);
						}
					}
				});
			});
			return b;
		}

		/// <summary>
		/// Adds up the ChainTimeUp powers of the unlocked leader skill's parameters whose
		/// conditions pass with no monster given, then adds the food abilities' chain time bonus.
		/// </summary>
		public Rate GetChainTimeBonus()
		{
			Rate chainTimeBonus = new Rate();
			this.leaderSkill.Filter((UserSkill l) => l.IsUnlocked()).Each(delegate(UserSkill l)
			{
				l.skillParameters.ForEach(delegate(SkillParameter sp)
				{
					if (sp.skillWorkCondition == null || sp.skillWorkCondition.CanUseSKill(this, null))
					{
						SkillParameter.Ability ability = sp.GetAbility();
						if (ability == SkillParameter.Ability.ChainTimeUp)
						{
							chainTimeBonus += new Rate((int)sp.power);
						}
					}
				});
			});
			chainTimeBonus += this.userMonsterFoodAbilities.GetChainTimeBonus(this, null);
			return chainTimeBonus;
		}

		/// <summary>
		/// Refills the shared life to its full corrected total and clears the recast of every
		/// member's skills.
		/// </summary>
		public void OnContinue()
		{
			this.ResetLifePoint();
			this.monsters.ForEach(delegate(PlayerBattleMonster m)
			{
				m.Skills.ForEach(delegate(BattleSkill s)
				{
					s.SetRecastZero();
				});
			});
		}

		/// <summary>
		/// Picks a random member; Unity's integer Range excludes the upper bound, so the index
		/// stays inside the list, which must not be empty.
		/// </summary>
		public BattleMonster GetAnyMonster()
		{
			List<PlayerBattleMonster> monsters = this.GetMonsters();
			return monsters[UnityEngine.Random.Range(0, monsters.Count)];
		}

		/// <summary>
		/// The team itself belongs to no further team, so this is always None.
		/// </summary>
		public override Option<BattleObject> GetTeam()
		{
			return new None<BattleObject>();
		}

		/// <summary>
		/// Zeroing life is enough to make IsAlive return false.
		/// </summary>
		public void OnAbandon()
		{
			this.LifePoint = 0L;
		}

		public void SetChainSkill(ChainSkill chainSkill)
		{
			this.chainSkill = chainSkill;
		}

		public ChainSkill GetChainSkill()
		{
			return this.chainSkill;
		}

		/// <summary>
		/// Returns null while the team is alive or no member carries a ReRaiseStatus. Otherwise
		/// builds a one-off level-1 skill that heals the own team by the status power converted
		/// against the team's MaxLifePoint, and hands it to the first member as an additional
		/// action that skips validation.
		/// </summary>
		public BattleMonsterAction GetReRaiseAction()
		{
			if (this.IsAlive())
			{
				return null;
			}
			ExistentExtraStatus existentExtraStatus = this.GetEnableExtraStatus().Find((ExistentExtraStatus l) => l.ExtraStatus is ReRaiseStatus);
			if (existentExtraStatus == null)
			{
				return null;
			}
			SkillParameter skillParameter = new SkillParameter();
			Skill skill = new Skill
			{
				skillParameter1 = skillParameter
			};
			ReRaiseStatus reRaiseStatus = existentExtraStatus.ExtraStatus as ReRaiseStatus;
			skillParameter.power = reRaiseStatus.Power.convert(this.GetParameter().MaxLifePoint);
			skillParameter.actionCount = 1;
			skillParameter.effectPattern = "None";
			skillParameter.target = SkillParameter.Target.SelfTeam.ToString();
			skillParameter.ability = SkillParameter.Ability.HealForReRaise.ToString();
			skillParameter.isDefenseThrough = false;
			SkillLevel skillLevel = new SkillLevel();
			skillLevel.level = 1;
			List<SkillLevel> list = new List<SkillLevel>();
			list.Add(skillLevel);
			skill.levels = list;
			UserSkill skill2 = new UserSkill(skill, 1, false, 1);
			PlayerBattleMonster playerBattleMonster = this.GetMonsters().First<PlayerBattleMonster>();
			BattleMonsterAction battleMonsterAction = BattleMonsterAction.Create();
			battleMonsterAction.Init(playerBattleMonster, null);
			battleMonsterAction.SetBattleSkill(new BattleSkill(playerBattleMonster, skill2));
			battleMonsterAction.SetAdditional(true);
			battleMonsterAction.SetThroughValidate(true);
			// Removing every ReRaiseStatus before returning means a later call with the team still
			// down finds none and returns null, so the revive fires once.
			this.DispelByType(typeof(ReRaiseStatus));
			return battleMonsterAction;
		}
	}
}
