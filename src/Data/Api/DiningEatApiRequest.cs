/*
 * Feeds a food to one of the user's monsters. It posts the food id, the current food count, the
 * ability slot number and the monster's current ability ids. The MessagePack reply is decoded into
 * a DiningEat.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
    public class DiningEatApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<DiningEat>>, ApiDataSimple<DiningEat>>
    {
        public DiningEatApiRequest(long userMonsterId, long foodId, long currentUserFoodCount, int foodAbilitySpaceNo, List< long> currentFoodAbilityIds)
        {
			uri = GlobalSetting.Api.HostWithPath("users/@me/monsters/{0}/eat".Formats(userMonsterId));
			method = ApiRequestHttpMethod.Post;

			// The monster id goes in the path. Food, count and slot go as string parameters.
			parameters.Add("foodId"              , "{0}".Formats(          foodId));
			parameters.Add("currentUserFoodCount", "{0}".Formats(currentUserFoodCount));
			parameters.Add("foodAbilitySpaceNo"  , "{0}".Formats( foodAbilitySpaceNo));
			
			// The ids get zero-based keys. For example, [3, 8] gives currentFoodAbilityIds[0]=3
			// and currentFoodAbilityIds[1]=8. An empty list adds none, and a null list throws.
			for (int i = 0; i < currentFoodAbilityIds.Count; i++) {
				var currentFoodAbilityId = currentFoodAbilityIds[i];
				parameters.Add("currentFoodAbilityIds[{0}]".Formats(i), "{0}".Formats(currentFoodAbilityId));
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
