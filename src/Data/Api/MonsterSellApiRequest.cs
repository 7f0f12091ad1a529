/*
 * Sells owned monsters with one authenticated POST. It sends gold and currency item figures, then
 * one packed form value per SellMonster line, and parses the JSON reply into one
 * MonsterSellResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class MonsterSellApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<MonsterSellResult>>, ApiDataSimple<MonsterSellResult>>
	{
		/// <summary>
		/// One sale line: the owned monster's id and how many of it to sell.
		/// </summary>
		public class SellMonster
		{
			public long userMonsterId;
			public long count;

			public SellMonster(long userMonsterId, long count)
			{
				this.userMonsterId = userMonsterId;
				this.count = count;
			}
		}

		public MonsterSellApiRequest(long userGold, long gold, long userCurrencyItemCount, long currencyItemCount, List<SellMonster> monsters) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/monsters/sell");
			this.method = ApiRequestHttpMethod.Post;
			// The user's current gold and currency item count are sent beside the sale's gold and
			// currency item amounts, all unchanged; this class computes none of them.
			this.parameters.Add("userGold", "{0}".Formats(userGold));
			this.parameters.Add("gold", "{0}".Formats(gold));
			this.parameters.Add("userCurrencyItemCount", "{0}".Formats(userCurrencyItemCount));
			this.parameters.Add("currencyItemCount", "{0}".Formats(currencyItemCount));
			// Each line is packed as id and count joined by an underscore, so monster 12 with
			// count 3 at index 0 becomes monsters[0]=12_3. An empty list sends no monster keys.
			for (int i = 0; i < monsters.Count; ++i)
			{
				var monster = monsters[i];
				this.parameters.Add("monsters[{0}]".Formats(i), "{0}_{1}".Formats(monster.userMonsterId, monster.count));
			}
		}

		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
