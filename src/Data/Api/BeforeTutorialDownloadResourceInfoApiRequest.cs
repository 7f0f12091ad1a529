/*
 * Fetches the resource download list used before the tutorial. The JSON reply is decoded into
 * DownloadResourceInfoApiData.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    /// <summary>
    /// This shares DownloadResourceInfoApiData with DownloadResourceInfoApiRequest, so both replies
    /// carry latestVersion and hostUrl next to the list.
    /// </summary>
    public class BeforeTutorialDownloadResourceInfoApiRequest : ApiRequestBaseWithAuthentication<JsonParser<DownloadResourceInfoApiData>, DownloadResourceInfoApiData>
    {

        public BeforeTutorialDownloadResourceInfoApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("resources/tutorial/before");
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
