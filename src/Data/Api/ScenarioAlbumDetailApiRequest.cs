/*
 * Loads one scenario album of the user by id with an authenticated GET, and decodes the
 * MessagePack reply into one ScenarioAlbumDetailResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	using System.Collections.Generic;

	public class ScenarioAlbumDetailApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<ScenarioAlbumDetailResult>>, ApiDataSimple<ScenarioAlbumDetailResult>>
	{
		public ScenarioAlbumDetailApiRequest(long albumId) : base()
		{
			// The path keeps its trailing slash, so album 5 requests users/@me/scenario_albums/5/.
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/scenario_albums/{0}/".Formats(albumId));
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
