/*
 * Sets one owned monster's leader and protection flags with a PUT to that monster's path, and
 * reads the JSON reply as the updated User.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class MonsterChangeSettingApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>>
	{
		public MonsterChangeSettingApiRequest(long userMonsterId, bool leader, bool protection) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/monsters/{0}".Formats(userMonsterId));
			this.method = ApiRequestHttpMethod.Put;
			// The formatted bool is lowercased, so True goes out as true.
			this.parameters.Add("leader", "{0}".Formats(leader).ToLower());
			this.parameters.Add("protection", "{0}".Formats(protection).ToLower());
		}

		/// <summary>
		/// This request is a PUT, yet the one status it accepts is 201, not 200.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
