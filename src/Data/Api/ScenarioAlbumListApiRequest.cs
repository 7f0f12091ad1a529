/*
 * Lists the user's scenario albums with an authenticated GET, and decodes the MessagePack reply as
 * a list of ScenarioAlbum.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using System.Collections.Generic;

	public class ScenarioAlbumListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<ScenarioAlbum>>, ApiDataList<ScenarioAlbum>>
	{
		public ScenarioAlbumListApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/scenario_albums/");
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
