/*
 * Downloads one banner by its id. BytesParser hands back the body as a raw byte array, with no
 * decoding step.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class BannerDownloadApiRequest : ApiRequestBaseWithAuthentication<BytesParser, byte[]>
    {

        public BannerDownloadApiRequest(long bannerId)
        {
            // The id is put into the path with Formats, so bannerId 7 gives "banners/7".
            uri = GlobalSetting.Api.HostWithPath("banners/{0}".Formats(bannerId));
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
