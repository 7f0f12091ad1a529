/*
 * Fetches, with authentication, the monsters in a gacha lineup for one display group at one
 * display time, and decodes the MessagePack body as a list of Monster.
 */
namespace Selririx.Moefan.Data.Api
{
	using System.Collections.Generic;
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils.Extensions;

	public class GachaLineUpApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<Selririx.Moefan.Models.Entities.Monster>>, ApiDataList<Selririx.Moefan.Models.Entities.Monster>>
	{
		public GachaLineUpApiRequest(string displayGroup, long displayTime)
		{
			// Both arguments are placed in the path, so group abc and time 100 give
			// gachas/abc/lineUp/100.
			this.uri = GlobalSetting.Api.HostWithPath("gachas/{0}/lineUp/{1}".Formats(displayGroup, displayTime));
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
