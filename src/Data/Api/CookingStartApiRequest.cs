/*
 * Starts cooking a recipe in one kitchen space. It posts the user's gold, the recipe cost, the ids
 * of the recipe's materials and the counts of the foods the user owns. The MessagePack reply is
 * decoded into a CookingStartResult.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
    public class CookingStartApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<CookingStartResult>>, ApiDataSimple<CookingStartResult>>
    {
        public CookingStartApiRequest(long userGold, long userKitchenSpaceId, CookingRecipe recipe, List<UserFood> ownedUserFoods)
        {
			// Both ids go in the path, kitchen space first and recipe second. A null recipe throws
			// here, before any parameter is added.
			uri = GlobalSetting.Api.HostWithPath("users/@me/kitchens/{0}/create/{1}".Formats(userKitchenSpaceId, recipe.id));
			method = ApiRequestHttpMethod.Post;

            parameters.Add("userGold", "{0}"     .Formats(userGold));
			parameters.Add("gold"    , "{0}"     .Formats(recipe.gold));

			// Material ids get zero-based keys. For example, materials with ids 5 and 9 give
			// foodId[0]=5 and foodId[1]=9. An empty list adds no foodId keys.
			for (int i = 0; i < recipe.materialFoods.Count; i++) {
				var materialFood = recipe.materialFoods[i];
				parameters.Add("foodId[{0}]".Formats(i), "{0}".Formats(materialFood.id));
			}

			// These indices follow the order of ownedUserFoods, not the foodId order above.
			// Nothing here matches the two lists to each other.
			for (int i = 0; i < ownedUserFoods.Count; i++) {
				var userFood = ownedUserFoods[i];

				parameters.Add("userFoodCount[{0}]".Formats(i), "{0}".Formats(userFood.itemCount));
			}
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
