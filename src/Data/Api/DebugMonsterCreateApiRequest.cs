/*
 * Posts to the debug monster create path with no parameters, and expects an empty JSON body back.
 */
using Selririx.Moefan.Managers;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class DebugMonsterCreateApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataEmpty>, ApiDataEmpty>
    {
        public DebugMonsterCreateApiRequest()
        {
			uri = GlobalSetting.Api.HostWithPath("debug/monsters/create");
			method = ApiRequestHttpMethod.Post;
        }

        /// <summary>
        /// This POST lists 200 as success, while most POSTs in this folder list 201.
        /// </summary>
        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }
    }
}
