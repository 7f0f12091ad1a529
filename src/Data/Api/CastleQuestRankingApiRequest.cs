/*
 * Gets the ranking list for one castle quest, with the castle id in the path. The MessagePack
 * reply is decoded into an ApiDataList of CastleQuestRankingInfo.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
    public class CastleQuestRankingApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<CastleQuestRankingInfo>>, ApiDataList<CastleQuestRankingInfo>>
    {
        public CastleQuestRankingApiRequest(long castleId)
        {
            uri = GlobalSetting.Api.HostWithPath($"users/@me/castle_quests/{castleId}/ranking");
            // The kind is always "Fast". No other ranking kind can be asked for through this
            // constructor.
            parameters.Add("kind", "Fast");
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
