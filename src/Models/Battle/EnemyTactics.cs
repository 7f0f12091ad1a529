// Rewritten from its callers: one planned enemy action and the rotation state of a tactics set; both
// are saved with the battle session.
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Models.Battle {
    /// <summary>
    /// A QuestMonsterStrategy row: kind Attack is a normal attack, kind Skill uses the enemy's skill
    /// whose id is value. threshold names its tactics set, rotationOrder its step in the set's
    /// rotation (0: the first attack at encounter), weight its chance among rows of the same step.
    /// </summary>
    public class EnemyTactics : QuestMonsterStrategy {
        public static EnemyTactics Create(QuestMonsterStrategy strategy) {
            var tactics = new EnemyTactics();
            tactics.threshold = strategy.threshold;
            tactics.rotationOrder = strategy.rotationOrder;
            tactics.weight = strategy.weight;
            tactics.kind = strategy.kind;
            tactics.value = strategy.value;
            tactics.isWarning = strategy.isWarning;
            return tactics;
        }

        public bool IsFirstAttack() {
            return rotationOrder == 0;
        }
    }

    /// <summary>
    /// The last rotation step that the tactics set with this threshold ran.
    /// </summary>
    public class EnemyTacticsSetHistory {
        public int threshold;
        public int rotationOrder;
    }
}
