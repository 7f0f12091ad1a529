/*
 * Fetches the user's current quest transaction with an authenticated GET on the v1.4.0 path, and
 * decodes the MessagePack reply into one QuestTransaction.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class QuestTransactionApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<QuestTransaction>>, ApiDataSimple<QuestTransaction>>
	{
		/// <summary>
		/// Error code for when the server finds no quest transaction for the user.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";


		public QuestTransactionApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v1.4.0/users/@me/quests/transaction");
			this.method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Returns a new list holding just 200.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}
}
