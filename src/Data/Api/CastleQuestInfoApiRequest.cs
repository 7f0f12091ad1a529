/*
 * Gets the signed-in user's castle quest info with a GET and decodes the MessagePack body into one
 * CastleQuestInfo.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class CastleQuestInfoApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<CastleQuestInfo>>, ApiDataSimple<CastleQuestInfo>>
    {
        public CastleQuestInfoApiRequest()
        {
            // The path ends with a slash, as several other list paths in this folder do.
            uri = GlobalSetting.Api.HostWithPath("users/@me/castle_quests/");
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
