/*
 * Collects the finished dish from one kitchen space of the signed-in user with a POST. The
 * MessagePack reply is decoded into a CookingReceiveResult.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class CookingReceiveApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<CookingReceiveResult>>, ApiDataSimple<CookingReceiveResult>>
    {
        public CookingReceiveApiRequest(long userKitchenSpaceId)
        {
			// No parameters are added. The kitchen space id in the path is the only input the
			// server gets.
			uri = GlobalSetting.Api.HostWithPath("users/@me/kitchens/{0}/receive".Formats(userKitchenSpaceId));
            method = ApiRequestHttpMethod.Post;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
