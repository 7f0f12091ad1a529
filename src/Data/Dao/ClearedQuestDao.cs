/*
 * Tracks completed quests in ClearedQuest.dat, with one record per quest id that carries a
 * completion count.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class ClearedQuestDao : DaoListBase<ClearedQuest>
	{
		public ClearedQuestDao()
			: base("ClearedQuest.dat") {}
		
		public Option<ClearedQuest> FindById(long id)
		{
			return Find(cq => cq.id == id);
		}

		public bool IsClearedByQuestId(long id)
		{
			var clearedQuest = FindById (id);
			return clearedQuest.IsDefined();
		} 

		public void AddCount(long questId)
		{
			var clearedQuests = SelectAll();

			// Counting starts at 1 for a quest with no record; a record with count 3 becomes 4.
			long initializer = 1L;
			foreach (var clearedQuest in clearedQuests)
			{
				if(clearedQuest.id == questId)
				{
					initializer = clearedQuest.completedCount+1;
					break;
				}
			}

			var cq = new ClearedQuest(){ id = questId , completedCount = initializer };
			// All old records for the quest are removed and the new one is appended, so it moves
			// to the end of the list.
			var filtered = clearedQuests.Filter( l => !(l.id == questId) );
			filtered.Add( cq );
			Save( filtered );
		}
	}
}
