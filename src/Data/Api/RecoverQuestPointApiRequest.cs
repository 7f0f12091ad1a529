/*
 * Spends stones to recover quest points with an authenticated POST carrying the stone cost and the
 * user's stone count, and parses the JSON reply into one RecoverQuestPointResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;
	
	public class RecoverQuestPointApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<RecoverQuestPointResult>>, ApiDataSimple<RecoverQuestPointResult>>
	{
		/// <summary>
		/// These are the error codes the server can return for this request, each paired below with
		/// a user-facing message: points that are already recovered, and too few stones.
		/// </summary>
		public static readonly string ErrorCodeAlreadyRecovered = "already_recovered";
		public static readonly string ErrorCodeShortageStone = "shortage_stone";

		public static readonly string ErrorWordAlreadyRecovered = "既に回復済みです。";
		public static readonly string ErrorWordShortageStone = "魔鉱石が足りません。";

		public RecoverQuestPointApiRequest(long stone, long userStone) :base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/quest_point/recover");
			this.method = ApiRequestHttpMethod.Post;
			// Both numbers are sent through plain ToString rather than Formats, and are passed
			// unchanged.
			this.parameters.Add("stone", stone.ToString());
			this.parameters.Add("userStone", userStone.ToString());
		}
	
		/// <summary>
		/// Returns a new list holding just 201, the status this POST accepts.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
