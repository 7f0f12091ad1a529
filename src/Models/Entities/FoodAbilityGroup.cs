/*
 * Holds one food ability record whose kind and conditionType strings are turned into enum values
 * only when asked. The raw strings stay stored and are converted again through Utils.Enum on every
 * call.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class FoodAbilityGroup
    {
        public long id;
        public string description;
        public string kind;
        public string conditionType;
        public string conditionValue;

        public enum AbilityGroup
        {
            AttackUp,
            SpeedUp,
            CurePowerUp,
            CriticalRateUp,
            CriticalDamageUp,
            LifePointUp,
            AttackCountUp,
            ChainTimeUp,
            AllStatusUp,
            MonsterExpUpForQuest,
            GoldUpForQuest,
            GetFoodForQuest,
            ResistAttackDown,
            ResistCurePowerDown,
            ResistSpeedDown,
            ResistPoison,
            ResistBind
        };

        /// <summary>
        /// Re-parses kind on each call and caches nothing, so changing kind changes every later
        /// result.
        /// </summary>
        public AbilityGroup GetKind()
        {
            return Utils.Enum<AbilityGroup>.Parse(kind, true);
        }

        public enum AbilityConditionType
        {
            Default,
            LifePointLower,
            LifePointUpper,
            PossibilityRate,
            Element
        };

        /// <summary>
        /// Same conversion as GetKind, applied to conditionType and producing an
        /// AbilityConditionType.
        /// </summary>
        public AbilityConditionType GetConditionType()
        {
            return Utils.Enum<AbilityConditionType>.Parse(conditionType, true);
        }
    }
}
