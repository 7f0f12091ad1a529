/*
 * Persists the current quest transaction and clears related data with it. Saving drops any pending
 * quest start request, and deleting also removes the start request and, by default, the battle
 * session.
 */
using Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Data.Dao
{
	
	public class QuestTransactionDao : DaoBase<QuestTransaction>
	{
		private BattleSessionDao battleSessionDao;
		private QuestStartRequestDao questStartRequestDao;
		
		public QuestTransactionDao() : base("QuestTransaction.dat")
		{
			battleSessionDao = new BattleSessionDao();
			questStartRequestDao = new QuestStartRequestDao();
		}

		public override void Save(QuestTransaction t)
		{
			questStartRequestDao.Delete();
			base.Save(t);
		}

		
		public override void Delete()
		{
			Delete(true);
		}

		
		/// <summary>
		/// Pass false to keep the battle session while still clearing the start request and the
		/// transaction.
		/// </summary>
		public void Delete(bool deleteBattleSession)
		{
			if (deleteBattleSession)
			{
				battleSessionDao.Delete();
			}
			questStartRequestDao.Delete();
			base.Delete();
		}
	}
}
