/*
 * Fetches the main resource download list. It also declares the reply type shared with the
 * pre-tutorial request: a list of DownloadResource with a version and host added.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class DownloadResourceInfoApiRequest : ApiRequestBaseWithAuthentication<JsonParser<DownloadResourceInfoApiData>, DownloadResourceInfoApiData>
    {

        public DownloadResourceInfoApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("resources/");
            method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }
    }

    /// <summary>
    /// This extends the list payload with two fields read from the same JSON object: latestVersion
    /// and hostUrl.
    /// </summary>
    public class DownloadResourceInfoApiData : ApiDataList<DownloadResource>
    {
        public long latestVersion;
        public string hostUrl;
    }
}
