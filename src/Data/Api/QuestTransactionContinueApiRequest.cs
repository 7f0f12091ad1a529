/*
 * Continues a quest transaction by POSTing its id, the stone cost, the user's stone count, the
 * current wave and the continue count. It adds an MD5-based signature over part of that data, and
 * decodes the MessagePack reply into the updated QuestTransaction.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class QuestTransactionContinueApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<QuestTransaction>>, ApiDataSimple<QuestTransaction>>
	{
		/// <summary>
		/// This error code and its message form a pair, for when the transaction to continue is not
		/// found.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";
		public static readonly string ErrorWordNotFound = "クエスト情報が見つかりませんでした。";


		public QuestTransactionContinueApiRequest(long transactionId, long stone, long userStone, int questWave, int continueCount) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v1.4.0/users/@me/quests/transaction/continue");
			this.method = ApiRequestHttpMethod.Post;
			this.parameters.Add("transactionId", "{0}".Formats(transactionId));
			this.parameters.Add("stone", "{0}".Formats(stone));
			this.parameters.Add("userStone", "{0}".Formats(userStone));
			this.parameters.Add("questWave", "{0}".Formats(questWave));
			this.parameters.Add("continueCount", "{0}".Formats(continueCount));
			// The signature covers only continueCount and transactionId joined by an underscore,
			// so count 2 with transaction 345 hashes 2_345. Stone, userStone and questWave are
			// outside it, and changing this join format changes every signature.
			var base_sign = "{0}_{1}".Formats(continueCount, transactionId);
			var sign = MD5Util.digest(base_sign.ToBytes());
			this.parameters.Add("signature", "{0}".Formats(sign));
		}

		/// <summary>
		/// Returns a new list holding just 201.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
