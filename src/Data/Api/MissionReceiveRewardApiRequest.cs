/*
 * Claims mission rewards by POSTing the ids of the finished mission results as indexed form keys.
 * The MessagePack reply is decoded into one MissionReceiveRewardResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class MissionReceiveRewardApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<MissionReceiveRewardResult>>, ApiDataSimple<MissionReceiveRewardResult>>
	{
		public MissionReceiveRewardApiRequest(List<long> userMissionResultIds) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/missions/receive_reward");
			this.method = ApiRequestHttpMethod.Post;
			// Each id gets its own indexed key, so ids 7 and 9 are sent as resultIds[0]=7 and
			// resultIds[1]=9. An empty list sends no ids, and a null list throws on Count.
			for (int i = 0; i < userMissionResultIds.Count; ++i)
			{
				this.parameters.Add("resultIds[{0}]".Formats(i), "{0}".Formats(userMissionResultIds[i]));
			}
		}

		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
