/*
 * Groups the cooking master data: recipes, kitchen levels, foods and food abilities.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class CookingInfo
    {
        public List<CookingRecipe> cookingRecipes;

        public List<KitchenLevel> kitchenLevels;

        public List<Food> foods;

        public List<FoodAbility> foodAbilities;
    }
}
