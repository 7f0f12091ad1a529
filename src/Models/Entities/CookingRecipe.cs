/*
 * Cooking recipe master record: the food it yields, its kitchen-level condition, cooking minutes,
 * gold and exp, the material foods and an open window as text. Category text converts to
 * CookingRecipeCategory on each call. RequireTimeString renders the duration as a clock-style
 * string.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class CookingRecipe : BaseEntity
    {
        public enum CookingRecipeCategory
        {
            PowerUp,
            Technical,
            EnhanceSupport,
            Special
        }

        public long id;

        public long foodId;

        public string category;

        public long conditionKitchenLevel;

        public long requireMinutes;

        public long gold;

        public long exp;

        public List<MaterialFood> materialFoods;

        public string openTime;

        public string closeTime;

        public DateTime OpenTime()
        {
            return Parse(openTime);
        }

        public DateTime CloseTime()
        {
            return Parse(closeTime);
        }

        /// <summary>
        /// Parsed from category on every call; GetCategories lists every enum value for iteration.
        /// </summary>
        public global::Selririx.Moefan.Models.Entities.CookingRecipe.CookingRecipeCategory GetCategory()
        {
            return Enum<global::Selririx.Moefan.Models.Entities.CookingRecipe.CookingRecipeCategory>.Parse(category, true);
        }

        public static List<global::Selririx.Moefan.Models.Entities.CookingRecipe.CookingRecipeCategory> GetCategories()
        {
            return Enum<global::Selririx.Moefan.Models.Entities.CookingRecipe.CookingRecipeCategory>.GetValues();
        }

        /// <summary>
        /// Splits requireMinutes into hours and minutes with zero seconds, so 135 gives "02:15:00"
        /// and 1500 gives "25:00:00", since hours are not capped.
        /// </summary>
        public string RequireTimeString()
        {
            long num = requireMinutes / 60;
            long num2 = requireMinutes % 60;
            return StringExtensions.Formats("{0:d2}:{1:d2}:{2:d2}", num, num2, 0);
        }
    }
}
