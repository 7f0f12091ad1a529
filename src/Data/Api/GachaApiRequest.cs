/*
 * Loads gacha data with a GET and decodes the MessagePack body into one GachaResult.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class GachaApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<GachaResult>>, ApiDataSimple<GachaResult>>
    {
        public GachaApiRequest()
        {
            // The path has its own version segment, separate from the versions used by the banner
            // and configuration requests.
            uri = GlobalSetting.Api.HostWithPath("v2.1.0/gachas/");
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
