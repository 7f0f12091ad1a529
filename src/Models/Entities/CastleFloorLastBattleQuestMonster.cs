/*
 * Maps a quest id to a list of monster ids.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class CastleFloorLastBattleQuestMonster
    {
        public long questId;

        public List<long> monsterIds;
    }
}
