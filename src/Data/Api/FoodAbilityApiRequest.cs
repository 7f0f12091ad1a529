/*
 * Fetches the food ability list with a GET and decodes the MessagePack body into an ApiDataList of
 * FoodAbility.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class FoodAbilityApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<FoodAbility>>, ApiDataList<FoodAbility>>
    {
        public FoodAbilityApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("food_abilities/");
            method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }
    }
}
