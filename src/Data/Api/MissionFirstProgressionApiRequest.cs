/*
 * POSTs latestVersion to the mission first-progression path. The MessagePack reply is decoded
 * directly as MissionFirstProgressionResult, which serves as the whole response type instead of
 * being wrapped in ApiDataSimple like the other requests here.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class MissionFirstProgressionApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<MissionFirstProgressionResult>, MissionFirstProgressionResult>
	{
		public MissionFirstProgressionApiRequest(long latestVersion) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/missions/first_progression");
			this.method = ApiRequestHttpMethod.Post;
			this.parameters.Add("latestVersion", "{0}".Formats(latestVersion));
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
