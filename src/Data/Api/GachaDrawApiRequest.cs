/*
 * Sends an authenticated POST that draws from one gacha. The gacha id goes into the path, and the
 * trade method, owned amount, cost, token and display time go as form parameters. The JSON reply
 * is parsed into a single GachaDrawResult wrapped in ApiDataSimple.
 */
namespace Selririx.Moefan.Data.Api
{
	using System.Collections.Generic;
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils.Extensions;

	public class GachaDrawApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<Selririx.Moefan.Models.Entities.GachaDrawResult>>, ApiDataSimple<Selririx.Moefan.Models.Entities.GachaDrawResult>>
	{
		/// <summary>
		/// This error code and the message below it form a pair, for when the server reports that
		/// the requested gacha does not exist.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";
		public static readonly string ErrorWordNotFound = "指定されたガチャは見つかりませんでした。";


		public GachaDrawApiRequest(long gachaId, GachaTradePatternType.Method tradePatternTypeMethod, long ownedAmount, long cost, string token, long displayTime)
		{
			this.uri = GlobalSetting.Api.HostWithPath("gachas/{0}/draw".Formats(gachaId));
			this.method = ApiRequestHttpMethod.Post;
			// The enum member's name is sent, not its number, so renaming a
			// GachaTradePatternType.Method member changes the value on the wire.
			this.parameters.Add("method", "{0}".Formats(tradePatternTypeMethod.ToString()));
			this.parameters.Add("ownedAmount", "{0}".Formats(ownedAmount));
			this.parameters.Add("cost", "{0}".Formats(cost));
			this.parameters.Add("token", "{0}".Formats(token));
			this.parameters.Add("displayTime", "{0}".Formats(displayTime));
		}

		/// <summary>
		/// Builds a new list on each call, holding just 201, the status this POST accepts as
		/// success.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
