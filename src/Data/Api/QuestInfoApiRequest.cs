namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	/// <summary>
	/// Loads the user's quest data from the v1.3.0-prefixed path with an authenticated GET, and
	/// decodes the MessagePack reply into one QuestResult.
	/// </summary>
	public class QuestInfoApiRequest : ApiRequestBaseWithAuthentication< MessagePackParser<ApiDataSimple<QuestResult>>, ApiDataSimple<QuestResult>>
	{
		public QuestInfoApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v1.3.0/users/@me/quests/");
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
