/*
 * Persists one QuestContinueTransaction record in QuestContinueTransaction.dat through the
 * single-record base class.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	
	public class QuestContinueTransactionDao : DaoBase<QuestContinueTransaction>
	{
		public QuestContinueTransactionDao() : base("QuestContinueTransaction.dat"){}
	}
}
