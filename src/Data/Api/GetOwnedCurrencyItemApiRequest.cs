/*
 * Reads the user's owned currency items with an authenticated GET and parses the JSON reply
 * straight into GetOwnedCurrencyItemApiFormat rather than a generic wrapper.
 */
namespace Selririx.Moefan.Data.Api
{
	using System.Collections.Generic;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;

	public class GetOwnedCurrencyItemApiRequest : ApiRequestBaseWithAuthentication<JsonParser<GetOwnedCurrencyItemApiFormat>, GetOwnedCurrencyItemApiFormat>
	{
		public GetOwnedCurrencyItemApiRequest()
		{
			this.uri = GlobalSetting.Api.HostWithPath("/users/@me/currency_items");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(200);
			return results;
		}

	}

	/// <summary>
	/// The response body type. It derives from ApiData so it can be the parsed result, and it
	/// carries currentSellCurrencyItemId and the owned entries.
	/// </summary>
	public class GetOwnedCurrencyItemApiFormat : ApiData
	{
		public long currentSellCurrencyItemId;
		public List<OwnedCurrencyItem> entry;
	}
}
