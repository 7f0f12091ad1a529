/*
 * Downloads monster parameter data from the v3.0.0-prefixed path with an authenticated GET, and
 * decodes the MessagePack reply as a list of MonsterParameter.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;

	public class MonsterParameterApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<MonsterParameter>>, ApiDataList<MonsterParameter>>
	{
		public MonsterParameterApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v3.0.0/monsters/parameters/");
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
