/*
 * Persists one QuestStartRequest record in QuestStartRequest.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	
	public class QuestStartRequestDao : DaoBase<QuestStartRequest>
	{
		public QuestStartRequestDao() : base("QuestStartRequest.dat"){}
	}
}
