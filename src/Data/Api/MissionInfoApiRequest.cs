/*
 * Loads the user's missions with an authenticated GET and decodes the MessagePack reply into one
 * MissionListResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class MissionInfoApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<MissionListResult>>, ApiDataSimple<MissionListResult>>
	{
		public MissionInfoApiRequest()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/missions/");
			this.method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Returns a new list holding just 200. In these requests the GETs accept 200 and the POSTs
		/// accept 201.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}
}
