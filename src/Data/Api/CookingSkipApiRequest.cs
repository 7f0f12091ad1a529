/*
 * Skips the cooking wait in one kitchen space with a POST, sending the user's stone value. The
 * MessagePack reply is decoded into a CookingSkipResult.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class CookingSkipApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<CookingSkipResult>>, ApiDataSimple<CookingSkipResult>>
    {
        public CookingSkipApiRequest(long userStone, long userKitchenSpaceId)
        {
			uri = GlobalSetting.Api.HostWithPath("users/@me/kitchens/{0}/skip".Formats(userKitchenSpaceId));
			method = ApiRequestHttpMethod.Post;

			// The constructor takes userStone first and the space id second. Both are longs, so
			// swapping them still compiles but builds the wrong path and value.
			parameters.Add("userStone", "{0}".Formats(userStone));
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
