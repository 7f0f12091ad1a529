/*
 * Defines an authenticated GET for the resource download information used after the tutorial. The
 * JSON body is parsed into DownloadResourceInfoApiData, and only status 200 is treated as success.
 */
namespace Selririx.Moefan.Data.Api {

    using UnityEngine;
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;

    public class AfterTutorialDownloadResourceInfoApiRequest :ApiRequestBaseWithAuthentication<JsonParser<DownloadResourceInfoApiData>,DownloadResourceInfoApiData>
    {
        public AfterTutorialDownloadResourceInfoApiRequest() {
            uri     = GlobalSetting.Api.HostWithPath("resources/tutorial/after");
            method  = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var codes = new List<int>();
            codes.Add(200);
            return codes;
        }

    }
}
