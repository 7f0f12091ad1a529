/*
 * Downloads the default font as raw bytes. It derives from ApiRequestBase, as LoginApi and
 * RefreshApi do, not from the authenticated base class.
 */
using Selririx.Moefan.Managers;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class DownloadDefaultFontApiRequest : ApiRequestBase<BytesParser, byte[]>
    {
        public DownloadDefaultFontApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("/resources/fonts/default");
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
