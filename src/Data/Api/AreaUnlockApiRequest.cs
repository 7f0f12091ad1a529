/*
 * Spends area keys to unlock an area for the signed-in user. The area id goes in the path, the key
 * count goes as a request parameter, and the JSON reply is decoded into one UserUnlockArea.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class AreaUnlockApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserUnlockArea>>, ApiDataSimple<UserUnlockArea>>
    {
        public AreaUnlockApiRequest(long areaId, long areaKeyCount)
        {
            uri = GlobalSetting.Api.HostWithPath($"users/@me/areas/{areaId}/unlock");
            method = ApiRequestHttpMethod.Post;

            // The count is turned into text with the "{0}" pattern, as every parameter value is a
            // string.
            parameters.Add("areaKeyCount", "{0}".Formats(areaKeyCount));
        }

        /// <summary>
        /// This POST lists 201 as its success status, not 200.
        /// </summary>
        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
