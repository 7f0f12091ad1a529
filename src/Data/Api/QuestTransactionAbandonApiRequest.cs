/*
 * Abandons a running quest transaction by POSTing its id. The reply is parsed as ApiDataEmpty, so
 * only the accepted status tells the caller it succeeded.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class QuestTransactionAbandonApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataEmpty>, ApiDataEmpty>
	{
		public QuestTransactionAbandonApiRequest(long transactionId) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/quests/transaction/abandon");
			this.method = ApiRequestHttpMethod.Post;
			this.parameters.Add("transactionId", "{0}".Formats(transactionId));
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
