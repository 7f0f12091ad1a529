/*
 * Passes every enemy-behaviour request on to a single EnemyStrategy. The constructor calls
 * UpdateTacticsSet once, so a tactics set is prepared before the first action or warning query.
 * Progress takes no input from its monster argument and returns the strategy's next battle action.
 * The warning checks read the isWarning flag of the strategy's next or previous tactic.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle {
    public class EnemyBehaviourController {
        EnemyStrategy enemyStrategy;

        public EnemyBehaviourController(EnemyStrategy enemyStrategy) {
            this.enemyStrategy = enemyStrategy;

            this.enemyStrategy.UpdateTacticsSet();
        }

        public BattleMonsterAction Progress(EnemyBattleMonster monster) {
            // The monster argument is not passed to the strategy.
            return enemyStrategy.NextBattleAction();
        }

        public void SetOtherMonsters(List<EnemyBattleMonster> monsters) {
            enemyStrategy.SetOtherMonster(monsters);
        }

        public bool IsNextWarn() {
            var enemyTactics = enemyStrategy.NextTactics();
            // With no next tactic there is nothing to warn about, so the answer is false.
            if(enemyTactics == null) {
                return false;
            }
            return enemyTactics.isWarning;
        }

        public bool IsPrevWarn() {
            var enemyTactics = enemyStrategy.PrevTactics();
            // With no previous tactic, the answer is likewise false.
            if(enemyTactics == null) {
                return false;
            }
            return enemyTactics.isWarning;
        }

        public EnemyTactics GetNextTactics() {
            return enemyStrategy.NextTactics();
        }

        public List<EnemyTacticsSetHistory> GetEnemyTacticsSetHistories() {
            return enemyStrategy.GetEnemyTacticsSetHistories();
        }

        public void SetEnemyTacticsSetHistories(List<EnemyTacticsSetHistory> enemyTacticsSetHistories) {
            enemyStrategy.SetEnemyTacticsSetHistories(enemyTacticsSetHistories);
        }

        public void SetNextTactics(EnemyTactics tactics) {
            enemyStrategy.SetNextTactics(tactics);
        }

        public bool UseFirstAttack() {
            return enemyStrategy.UseFirstAttack();
        }

        public void SetFinishFirstAttack() {
            enemyStrategy.SetFinishFirstAttack();
        }
    }
}
