/*
 * Fetches the cooking master data with a GET and decodes the MessagePack body into one
 * CookingInfo.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class CookingMasterApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<CookingInfo>>, ApiDataSimple<CookingInfo>>
    {
        public CookingMasterApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("cooking_masters/");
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
