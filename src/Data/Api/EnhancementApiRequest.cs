/*
 * Enhances one of the user's monsters by posting gold figures, exp, the list of material monsters
 * and a token. The JSON reply is decoded into an EnhancementResult. It also holds the error code
 * and message for a gold shortage.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Api
{
    public class EnhancementApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<EnhancementResult>>, ApiDataSimple<EnhancementResult>>
    {
        /// <summary>
        /// This code pairs with ErrorWordShortageGold, the message callers can show when the server
        /// returns it.
        /// </summary>
        public static readonly string ErrorCodeShortageGold = "shortage_gold";
        public static readonly string ErrorWordShortageGold = "所持金が足りません。";

        public EnhancementApiRequest(long userMonsterId, long userGold, long exp, long gold, List<long> monsters, string token)
        {
			uri = GlobalSetting.Api.HostWithPath("users/@me/monsters/{0}/enhance".Formats(userMonsterId));
			method = ApiRequestHttpMethod.Post;

			parameters.Add("userGold"   , "{0}"  .Formats(userGold));
			parameters.Add("exp"        , "{0}"       .Formats(exp));
			parameters.Add("gold"       , "{0}"      .Formats(gold));

			// Material monsters get zero-based keys. For example, [42, 77] gives monsters[0]=42
			// and monsters[1]=77. An empty list sends no monsters keys.
			for (int i = 0; i < monsters.Count; i++) {
				var monster = monsters[i];
				parameters.Add("monsters[{0}]".Formats(i), "{0}".Formats(monster));
			}

			// The token is added last and as given, without the "{0}" pattern.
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
