/*
 * Loads the banner list with a GET and decodes the MessagePack body, not JSON, into an ApiDataList
 * of Banner.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class BannerApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<Banner>>, ApiDataList<Banner>>
    {
        public BannerApiRequest()
        {
            // The path carries its own version segment. The other banner request, for a single
            // download, uses an unversioned path.
            uri = GlobalSetting.Api.HostWithPath("v2.0.0/banners/");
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
