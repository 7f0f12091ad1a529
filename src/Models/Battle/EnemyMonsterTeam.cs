// Rewritten from its callers: the enemies of one wave as a target, and the marker of a team.
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    /// <summary>
    /// PlayerMonsterTeam and EnemyMonsterTeam.
    /// </summary>
    public interface MonsterTeam
    {
    }

    /// <summary>
    /// The team has no life of its own: whatever hits, heals or is put on the team goes to each living
    /// enemy, and the team is alive while one of them is.
    /// </summary>
    public class EnemyMonsterTeam : MonsterTeamBase<EnemyBattleMonster>
    {
        private EnemyBattleMonster normalTarget;

        public EnemyMonsterTeam(List<EnemyBattleMonster> monsters) : base(monsters)
        {
            this.GetMonsters().ForEach(m =>
            {
                m.SetEnemyMonsterTeam(this);
                m.SetOtherMonsters(monsters);
            });
        }

        private List<EnemyBattleMonster> GetAliveMonsters()
        {
            return this.GetMonsters().Filter(m => m.IsAlive());
        }

        /// <summary>
        /// The enemy the player chose (null clears the choice).
        /// </summary>
        public void SetCurrentNormalTarget(EnemyBattleMonster target)
        {
            this.normalTarget = target;
        }

        /// <summary>
        /// Target of player normal attacks: the chosen enemy while it lives, otherwise the first living
        /// enemy; null when all are down.
        /// </summary>
        public EnemyBattleMonster GetCurrentNormalTarget()
        {
            if (this.normalTarget != null && this.normalTarget.IsAlive())
            {
                return this.normalTarget;
            }
            var alive = this.GetAliveMonsters();
            return alive.Count > 0 ? alive[0] : null;
        }

        public override bool IsAlive()
        {
            return this.GetMonsters().Exists(m => m.IsAlive());
        }

        public override BattleMonsterParameter GetParameter()
        {
            var parameter = new BattleMonsterParameter();
            this.GetAliveMonsters().ForEach(m =>
            {
                parameter.LifePoint += m.CurrentLifePoint;
                parameter.MaxLifePoint += m.MaxLifePoint;
            });
            return parameter;
        }

        public override AttackResult ReceiveAttack(BattleObject attacker, AttackInfo attackInfo, AttackType attackType)
        {
            var result = new AttackResult();
            this.GetAliveMonsters().ForEach(m => result.Add(m.ReceiveAttack(attacker, attackInfo, attackType)));
            return result;
        }

        public override AttackResult ReceiveFixedAttack(BattleObject attacker, int power, bool isDefenseThrough, bool isEnsureLowerDamage = false)
        {
            var result = new AttackResult();
            this.GetAliveMonsters().ForEach(m => result.Add(m.ReceiveFixedAttack(attacker, power, isDefenseThrough, isEnsureLowerDamage)));
            return result;
        }

        public override AttackResult ReceiveRatioAttack(BattleObject attacker, Rate rate, bool isDefenseThrough)
        {
            var result = new AttackResult();
            this.GetAliveMonsters().ForEach(m => result.Add(m.ReceiveRatioAttack(attacker, rate, isDefenseThrough)));
            return result;
        }

        public override void ReceiveDamage(BattleObject attacker, int damage)
        {
            this.GetAliveMonsters().ForEach(m => m.ReceiveDamage(attacker, damage));
        }

        /// <summary>
        /// Each living enemy is healed by the full power; Recover is that per-enemy amount.
        /// </summary>
        public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
        {
            var targets = this.GetAliveMonsters();
            targets.ForEach(m => m.ReceiveRecover(target, recoverPower));
            var recover = 0;
            recoverPower.GetRecoverPower().ForEach(p => recover += p);
            return new RecoverResult(recover, targets.Map(m => (BattleMonster)m));
        }

        public override RecoverRecastResult ReceiveRecoverRecast(BattleObject target, int recoverPower, Element element)
        {
            var result = new RecoverRecastResult(recoverPower, new List<BattleMonster>());
            this.GetAliveMonsters().ForEach(m => result.Merge(m.ReceiveRecoverRecast(target, recoverPower, element).Targets));
            return result;
        }

        /// <summary>
        /// Statuses of the living enemies, each instance once.
        /// </summary>
        public override List<ExistentExtraStatus> GetEnableExtraStatus()
        {
            var list = new List<ExistentExtraStatus>();
            this.GetAliveMonsters().ForEach(m => m.GetEnableExtraStatus().ForEach(e =>
            {
                if (!list.Contains(e)) list.Add(e);
            }));
            return list;
        }

        /// <summary>
        /// Each living enemy gets its own copy, so the count runs down with that enemy's own actions;
        /// returns the enemies that took it (empty when all resisted).
        /// </summary>
        public override List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus)
        {
            var list = new List<ExtraStatusAcceptable>();
            this.GetAliveMonsters().ForEach(m =>
            {
                var copy = ExistentExtraStatus.Create(extraStatus.AbilityParameter, extraStatus.ExtraStatus, extraStatus.EffectCount);
                if (m.Accept(copy).NonEmpty()) list.Add(m);
            });
            return list;
        }

        public override List<ExtraStatusAcceptable> Dispel(ExistentExtraStatus extraStatus)
        {
            var list = new List<ExtraStatusAcceptable>();
            this.GetAliveMonsters().ForEach(m =>
            {
                m.Dispel(extraStatus);
                list.Add(m);
            });
            return list;
        }

        /// <summary>
        /// Removed statuses are reported once per kind (IsDuplicate), not once per enemy.
        /// </summary>
        public override List<ExistentExtraStatus> DispelByType(Type t)
        {
            var list = new List<ExistentExtraStatus>();
            this.GetAliveMonsters().ForEach(m => m.DispelByType(t).ForEach(e =>
            {
                if (!list.Exists(l => l.ExtraStatus.IsDuplicate(e.ExtraStatus))) list.Add(e);
            }));
            return list;
        }

        public override Option<BattleObject> GetTeam()
        {
            return new None<BattleObject>();
        }
    }
}
