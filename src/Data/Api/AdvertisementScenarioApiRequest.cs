/*
 * Defines an authenticated GET for the advertisement scenario identified by advertisementId. The
 * response is parsed with MessagePack into a single Advertisement wrapper, and only HTTP 200
 * counts as success.
 */
namespace Selririx.Moefan.Data.Api {

    using UnityEngine;
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils.Extensions;

    public class AdvertisementScenarioApiRequest :ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<Advertisement>>,ApiDataSimple<Advertisement>>
    {
        public AdvertisementScenarioApiRequest(long advertisementId){
            uri     = GlobalSetting.Api.HostWithPath("users/@me/advertisements/scenario/{0}".Formats(advertisementId));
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
