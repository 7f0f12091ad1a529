/*
 * Food ability record with a level, rates and power; the static helper classifies an id that may
 * be a sentinel value.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class FoodAbility
    {
        public enum FoodAbilityIdKind
        {
            Locked,
            Empty,
            Normal
        }
        public static readonly int MaxLevel = 7;
        public long id;
        public FoodAbilityGroup foodAbilityGroup;
        public int level;
        public string name;
        public string description;
        public int possibilityRate;
        public long power;
        public long additionalPower;

        /// <summary>
        /// -1 maps to Locked and 0 to Empty; every other value, other negatives included, maps to
        /// Normal, so -2 counts as Normal.
        /// </summary>
        public static FoodAbilityIdKind GetFoodAbilityIdKind(long foodAbilityIdOrEmptyOrLocked)
        {
            return foodAbilityIdOrEmptyOrLocked == -1 ?
                FoodAbilityIdKind.Locked :
                foodAbilityIdOrEmptyOrLocked == 0 ?
                    FoodAbilityIdKind.Empty :
                    FoodAbilityIdKind.Normal;
        }
    }
}
