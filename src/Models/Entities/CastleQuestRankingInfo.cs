/*
 * Ranking for one level, holding its list of ranked users.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class CastleQuestRankingInfo : BaseEntity
    {
        public int level;

        public List<CastleQuestRankingUser> users;
    }
}
