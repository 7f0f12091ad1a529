/*
 * Stores quest continue locks as a list. A quest counts as locked when at least one stored entry
 * carries its quest id.
 */
using Selririx.Moefan.Models.Entities;
using UniLinq;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data.Dao
{
	public class QuestContinueLockDao : DaoListBase<QuestContinueLock>
	{
		public QuestContinueLockDao() : base("QuestContinueLock.dat"){}
		
		public bool IsLocked(long questId)
		{
			return !Select(l => l.questId == questId).IsEmpty();
		}
	}
}
