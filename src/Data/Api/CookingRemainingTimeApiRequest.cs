/*
 * Asks how much cooking time is left in one kitchen space. The MessagePack reply is decoded into a
 * CookingRemainingTime.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class CookingRemainingTimeApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<CookingRemainingTime>>, ApiDataSimple<CookingRemainingTime>>
    {
        public CookingRemainingTimeApiRequest(long userKitchenSpaceId)
        {
            // This is a GET with the space id in the path, for example 4 gives
            // "users/@me/kitchens/4/remaining_time".
            uri = GlobalSetting.Api.HostWithPath("users/@me/kitchens/{0}/remaining_time".Formats(userKitchenSpaceId));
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
