/*
 * Lists serial code campaigns with an authenticated GET, and parses the JSON reply as a list of
 * SerialCodeCampaign.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	using System.Collections.Generic;

	public class SerialCodeCampaignListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<SerialCodeCampaign>>, ApiDataList<SerialCodeCampaign>>
	{
		public SerialCodeCampaignListApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("serial_code_campaigns/");
			this.method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Returns a new list holding just 200, the status this GET accepts.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}
}
