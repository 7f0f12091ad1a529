/*
 * Loads the app configuration with a GET and decodes the MessagePack body into one Configuration.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class ConfigurationsApiInfoRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<Configuration>>, ApiDataSimple<Configuration>>
    {
        public ConfigurationsApiInfoRequest()
        {
            // The path is pinned to its own version segment, so a change of that version on the
            // server means changing this string.
            uri = GlobalSetting.Api.HostWithPath("v1.4.0/configurations/");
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
