/*
 * Finishes a quest transaction by POSTing its id, its token, one value per wave with a matching
 * MD5-based signature, and battle statistics. The MessagePack reply is decoded into one
 * QuestFinishResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class QuestTransactionFinishApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<QuestFinishResult>>, ApiDataSimple<QuestFinishResult>>
	{
		/// <summary>
		/// This error code and its message form a pair, for when the transaction to finish is not
		/// found.
		/// </summary>
		public static readonly string ErrorCodeNotFound = "not_found";
		public static readonly string ErrorWordNotFound = "クエスト情報が見つかりませんでした。";

		public QuestTransactionFinishApiRequest(
			long transactionId,
			string token,
			List<long> waves,
			long skillUsed,
			int maxSkillChained,
			int percentLifePointRemained,
			long lifePointRecovered) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v1.4.0/users/@me/quests/transaction/finish");
			this.method = ApiRequestHttpMethod.Post;
			this.parameters.Add("transactionId", "{0}".Formats(transactionId));
			this.parameters.Add("token", "{0}".Formats(token));
			// Each wave adds two keys with the same index, waves[i] and sigs[i], so the signature
			// at an index belongs to the wave at that index. An empty list sends neither key, and
			// a null list throws on Count.
			for (int i = 0; i < waves.Count; ++i)
			{
				this.parameters.Add("waves[{0}]".Formats(i), "{0}".Formats(waves[i]));
				// Unlike the continue request, the wave value and the transaction id are joined
				// with no separator, so wave 1500 with transaction 42 hashes 150042.
				var base_sign = "{0}{1}".Formats(waves[i], transactionId);
				var sign = MD5Util.digest(base_sign.ToBytes());
				this.parameters.Add("sigs[{0}]".Formats(i), "{0}".Formats(sign));
			}
			// These battle statistics are sent as given and are not covered by any signature.
			this.parameters.Add("skillUsed", "{0}".Formats(skillUsed));
			this.parameters.Add("maxSkillChained", "{0}".Formats(maxSkillChained));
			this.parameters.Add("percentLifePointRemained", "{0}".Formats(percentLifePointRemained));
			this.parameters.Add("lifePointRecovered", "{0}".Formats(lifePointRecovered));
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
