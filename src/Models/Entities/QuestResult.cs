/*
 * Two plain payloads: QuestResult groups the area, quest, lock, cleared-quest, key, unlock and
 * category message lists, and QuestStartRequest carries one quest id.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class QuestResult
	{
		public List<Area> areas = null;
		public List<Quest> quests = null;
		public List<QuestContinueLock> questContinueLocks = null;
		public List<ClearedQuest> clearedQuests = null;
		public List<UserAreaKey> userAreaKeys = null;
		public List<UserUnlockArea> userUnlockAreas = null;
		public List<AreaCategoryMessage> categoryMessages = null;
	}

	public class QuestStartRequest
	{
		public long questId;
	}
}
