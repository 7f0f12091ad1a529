/*
 * Records which quests the player has played, each entry an area id and quest id pair kept in one
 * persisted list. Lookups filter that list by quest or by area. The add methods rebuild the list
 * without the pairs being added, append them, and save.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using UniLinq;
using Selririx.Moefan.Utils;
using UniRx;
using Selririx.Moefan.Utils.Extensions;


namespace Selririx.Moefan.Data.Dao
{
	
	public class PlayedQuestDao : DaoListBase<PlayedQuest>
	{	
		public PlayedQuestDao() : base("PlayedQuest.dat"){}
		
		public Option<PlayedQuest> FindByQuestId(long id)
		{
			return Find(pq => pq.questId == id);
		}

		public List<PlayedQuest> FindByAreaId(long id)
		{
			return Select(pq => pq.areaId == id);
		}

		public bool IsPlayedByAreaId(long id)
		{
			var playedQuestList = FindByAreaId(id);
			// An area counts as played once any quest in it has an entry.
			if (playedQuestList.IsEmpty()) return false;
			return true;
		}

		public bool IsPlayedByQuestId(long id)
		{
			var playedQuest = FindByQuestId(id);
			return playedQuest.IsDefined();
		}

		public void Add(long areaId, long questId)
		{
			var playedQuests = SelectAll();
			var addPlayedQeust = new PlayedQuest() { areaId = areaId, questId = questId };
			// Drops the existing equal pair before appending, so adding (1, 7) twice still leaves
			// a single (1, 7).
			var addedPlayedQuests = playedQuests
				.Filter(l => l.areaId != areaId || l.questId != questId);
			
			addedPlayedQuests.Add(addPlayedQeust);
			Save(addedPlayedQuests);
		}

		public void AddAll(List<Tuple<long, long>> entry)
		{
			var playedQuests = SelectAll();
			var addPlayedQuests = entry.Map(
				l => new PlayedQuest
				{
					areaId = l.Item1,
					questId = l.Item2
				});
			// Existing pairs that appear among the incoming entries are removed, then all incoming
			// entries are appended. Duplicates within the incoming list itself are not collapsed.
			var addedPlayedQuests = playedQuests
				.FilterNot(l => addPlayedQuests
				           .Exists(ll => ll.areaId == l.areaId
				        && ll.questId == l.questId));
			addedPlayedQuests.AddRange(addPlayedQuests);
			Save(addedPlayedQuests);
		}
	}
}
