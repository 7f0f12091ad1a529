/*
 * Starts a quest by POSTing to the v4.0.0 path. It sends the quest id, quest point, user stone
 * count and an indexed list of party monster ids, plus optional friend monster and castle values,
 * and decodes the MessagePack reply into the new QuestTransaction.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;
	using Selririx.Moefan.Utils;

	public class QuestTransactionStartApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<QuestTransaction>>, ApiDataSimple<QuestTransaction>>
	{
		public static readonly string ErrorCodeNotFound = "not_found";
		/// <summary>
		/// These are the error codes the server can return: one for a quest that is not found, and
		/// a named one for a bad quest inrush condition.
		/// </summary>
		public static readonly string ErrorCodeBadQuestInrushCondition = "bad_quest_inrush_condition";

		public QuestTransactionStartApiRequest(long questId, int questPoint, long userStone, List<long> monsters, Option<long> friendMonster, Option<long> castleId) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v4.0.0/users/@me/quests/transaction/start");
			this.method = ApiRequestHttpMethod.Post;
			this.parameters.Add("questId", "{0}".Formats(questId));
			this.parameters.Add("questPoint", "{0}".Formats(questPoint));
			this.parameters.Add("userStone", "{0}".Formats(userStone));
			// The monster ids are sent in list order as monsters[0], monsters[1] and so on, so
			// reordering the list changes which id gets which index.
			for (int i = 0; i < monsters.Count; ++i)
			{
				var monster = monsters[i];
				this.parameters.Add("monsters[{0}]".Formats(i), "{0}".Formats(monster));
			}
			// Each key is added only from inside the callback given to ForEach, so friendMonster
			// and castleId appear in the request only when ForEach invokes it with a value.
			friendMonster.ForEach(l => this.parameters.Add("friendMonster", "{0}".Formats(l)));
			castleId.ForEach(l => this.parameters.Add("castleId", "{0}".Formats(l)));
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
