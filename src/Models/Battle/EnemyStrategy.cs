// Rewritten from its callers: an enemy's tactics from its quest data (EnemyBehaviourController runs it).
using System;
using System.Collections.Generic;
using System.Linq;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle {
    public static class EnemyStrategies {
        public static EnemyStrategy CreateEnemyStrategies(EnemyBattleMonster monster, List<QuestMonsterStrategy> strategies) {
            var tactics = (strategies ?? new List<QuestMonsterStrategy>()).Map(s => EnemyTactics.Create(s));
            return new EnemyStrategy(monster, tactics);
        }
    }

    /// <summary>
    /// Tactics sharing a threshold form a set; the set in force is the one with the lowest threshold
    /// at or above the enemy's life in percent (the highest one while life is above all). A set runs
    /// its steps in rotationOrder and starts again, resuming where it stopped when it comes back. A
    /// step 0 row is the first attack, used once at encounter. The next tactics is chosen one action
    /// ahead so that its warning can show while the gauge fills.
    /// </summary>
    public class EnemyStrategy {
        private EnemyBattleMonster monster;
        private List<EnemyTactics> tactics;
        private List<EnemyBattleMonster> otherMonsters = new List<EnemyBattleMonster>();
        private List<EnemyTacticsSetHistory> histories = new List<EnemyTacticsSetHistory>();
        private LotteryService lotteryService = new LotteryService();
        private int currentSet = -1;
        private EnemyTactics nextTactics;
        private EnemyTactics prevTactics;
        private bool finishFirstAttack;

        public EnemyStrategy(EnemyBattleMonster monster, List<EnemyTactics> tactics) {
            this.monster = monster;
            this.tactics = tactics;
        }

        public EnemyTactics NextTactics() {
            return nextTactics;
        }

        public EnemyTactics PrevTactics() {
            return prevTactics;
        }

        /// <summary>
        /// Chooses the set for the enemy's current life; when it changes, the next tactics is chosen
        /// again from the new set.
        /// </summary>
        public void UpdateTacticsSet() {
            var thresholds = tactics.FilterNot(t => t.IsFirstAttack()).Select(t => t.threshold).Distinct().OrderBy(t => t).ToList();
            var set = -1;
            if (thresholds.NonEmpty()) {
                var life = monster.CurrentLifePoint * 100 / Math.Max(monster.MaxLifePoint, 1L);
                set = thresholds.FindOption(t => t >= life).GetOrElse(thresholds.Last());
            }
            if (set != currentSet || nextTactics == null) {
                currentSet = set;
                nextTactics = Plan();
            }
        }

        /// <summary>
        /// Acts on the planned tactics and plans the one after it. A silenced enemy, or a skill the
        /// enemy lacks, makes a normal attack instead.
        /// </summary>
        public BattleMonsterAction NextBattleAction() {
            UpdateTacticsSet();
            var current = nextTactics;
            prevTactics = current;
            if (current != null) {
                if (current.IsFirstAttack()) {
                    finishFirstAttack = true;
                } else {
                    var history = histories.FindOption(h => h.threshold == current.threshold).GetOrElse(() => {
                        var h = new EnemyTacticsSetHistory();
                        h.threshold = current.threshold;
                        histories.Add(h);
                        return h;
                    });
                    history.rotationOrder = current.rotationOrder;
                }
            }
            nextTactics = Plan();

            BattleMonsterAction action = null;
            if (current != null && current.GetKind() == QuestMonsterStrategy.ActionKind.Skill && !monster.IsSilence()) {
                var skill = monster.AllSkills.Find(s => s.Skill.id == current.value);
                if (skill != null) {
                    action = monster.SkillAttack(skill);
                }
            }
            if (action == null) {
                action = monster.Attack();
            }
            action.SetWarning(current != null && current.isWarning);
            return action;
        }

        private EnemyTactics Plan() {
            if (UseFirstAttack()) {
                return Draw(tactics.Filter(t => t.IsFirstAttack()));
            }
            var set = tactics.Filter(t => !t.IsFirstAttack() && t.threshold == currentSet);
            if (set.IsEmpty()) {
                return null;
            }
            var orders = set.Select(t => t.rotationOrder).Distinct().OrderBy(o => o).ToList();
            var order = histories.FindOption(h => h.threshold == currentSet)
                .FlatMap(h => orders.FindOption(o => o > h.rotationOrder))
                .GetOrElse(orders[0]);
            return Draw(set.Filter(t => t.rotationOrder == order));
        }

        /// <summary>
        /// By weight; when no row has weight, the first one.
        /// </summary>
        private EnemyTactics Draw(List<EnemyTactics> candidates) {
            var lot = lotteryService.Draw(candidates.Map(t => new LotteryService.Lot<EnemyTactics>(t, t.weight)));
            return lot != null ? lot.Item : candidates[0];
        }

        public void SetOtherMonster(List<EnemyBattleMonster> monsters) {
            otherMonsters = monsters;
        }

        public List<EnemyTacticsSetHistory> GetEnemyTacticsSetHistories() {
            return histories;
        }

        public void SetEnemyTacticsSetHistories(List<EnemyTacticsSetHistory> enemyTacticsSetHistories) {
            histories = enemyTacticsSetHistories ?? new List<EnemyTacticsSetHistory>();
        }

        /// <summary>
        /// Restores a saved plan; its set becomes the current one.
        /// </summary>
        public void SetNextTactics(EnemyTactics tactics) {
            nextTactics = tactics;
            if (tactics != null && !tactics.IsFirstAttack()) {
                currentSet = tactics.threshold;
            }
        }

        public bool UseFirstAttack() {
            return !finishFirstAttack && tactics.Exists(t => t.IsFirstAttack());
        }

        public void SetFinishFirstAttack() {
            finishFirstAttack = true;
            if (nextTactics != null && nextTactics.IsFirstAttack()) {
                nextTactics = Plan();
            }
        }
    }
}
