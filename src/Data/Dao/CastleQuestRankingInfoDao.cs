/*
 * Binds a list of CastleQuestRankingInfo records to the CastleQuestRankingInfo.dat store.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	public class CastleQuestRankingInfoDao : DaoListBase<CastleQuestRankingInfo>
	{
		public CastleQuestRankingInfoDao() : base("CastleQuestRankingInfo.dat") {}
	}
}
