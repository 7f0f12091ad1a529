/*
 * Defines an authenticated GET for the current user's albums on the v1.3.0 path. The response is
 * MessagePack-decoded into a single Album wrapper, and only status 200 counts as success.
 */
namespace Selririx.Moefan.Data.Api {

    using UnityEngine;
    using System.Collections.Generic;
    using Selririx.Moefan.Managers;
    using Selririx.Framework;
    using Selririx.Moefan.Models.Entities;

    public class AlbumApiRequest :ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<Album>>,ApiDataSimple<Album>>
    {
        public AlbumApiRequest()
        {
            uri = GlobalSetting.Api.HostWithPath("v1.3.0/users/@me/albums/");
            method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var codes = new List<int>();
            codes.Add(200);
            return codes;
        }

        
    }

}
