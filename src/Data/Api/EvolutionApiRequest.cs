/*
 * Evolves one of the user's monsters into a target monster. It posts gold figures, the target id,
 * material monster ids and a token, and decodes the JSON reply into an EvolutionResult.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
    public class EvolutionApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<EvolutionResult>>, ApiDataSimple<EvolutionResult>>
    {
        public EvolutionApiRequest(long userGold, long fromUserMonsterId, long toMonsterId, long gold, List<long> materialUserMonsterId, string token)
        {
			// The source monster goes in the path. The target monster goes as the toMonsterId
			// parameter.
			uri = GlobalSetting.Api.HostWithPath("users/@me/monsters/{0}/evolve".Formats(fromUserMonsterId));
			method = ApiRequestHttpMethod.Post;

			parameters.Add("userGold"   , "{0}"  .Formats(               userGold));
			parameters.Add("toMonsterId", "{0}"  .Formats(            toMonsterId));
			parameters.Add("gold"       , "{0}"  .Formats(                   gold));

			for (int i = 0; i < materialUserMonsterId.Count; i++) {
				var userMonsterId = materialUserMonsterId[i];
				// These keys are one-based and have the index inside the name. For example, [42,
				// 77] gives userMonster1Id=42 and userMonster2Id=77, unlike the bracketed
				// zero-based keys used elsewhere.
				parameters.Add("userMonster{0}Id".Formats(i + 1), "{0}".Formats(userMonsterId));
			}

			parameters.Add("token"      , token);
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(201);
            return array;
        }
    }
}
