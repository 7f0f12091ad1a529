/*
 * Downloads monster recipes from the v1.3.0-prefixed path with an authenticated GET, and decodes
 * the MessagePack reply as a list of MonsterRecipe.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;

	public class MonsterRecipeListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<MonsterRecipe>>, ApiDataList<MonsterRecipe>>
	{
		public MonsterRecipeListApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v1.3.0/monsters/recipes/");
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
