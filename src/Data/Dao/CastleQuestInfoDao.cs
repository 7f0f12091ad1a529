/*
 * Binds a single CastleQuestInfo record to the CastleQuestInfo.dat store.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	public class CastleQuestInfoDao : DaoBase<CastleQuestInfo>
	{
		public CastleQuestInfoDao() : base("CastleQuestInfo.dat") {}
	}
}
