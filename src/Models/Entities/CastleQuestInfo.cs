/*
 * Snapshot of castle quest state: the castle, floors, quests, monsters, treasures, advertisements
 * and the ids of completed quests, which both methods test by quest id.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniLinq;

namespace Selririx.Moefan.Models.Entities
{
    public class CastleQuestInfo
    {
        public Castle castle;
        public List<CastleTreasure> castleTreasures;
        public List<Area> castleFloors;
        public List<Quest> castleFloorQuests;
        public List<Monster> castleFloorQuestMonsters;
        public List<CastleFloorLastBattleQuestMonster> castleFloorLastBattleQuestMonsters;
        public List<long> completedCastleFloorQuests;
        public List<Advertisement> advertisements;
        /// <summary>
        /// Takes quests at this level whose id is not in completedCastleFloorQuests, orders them by
        /// ascending priority and returns the first, or None once all are done.
        /// </summary>
        public Option<Quest> FindReadyQuestByLevel(int level)
        {
            List<Quest> fQuests = castleFloorQuests.Filter((Quest q) => { return q.level == level; }).Filter((Quest q) => { return !completedCastleFloorQuests.Exists((long cqId) => { return cqId == q.id; }); }).OrderBy((Quest q) => q.priority).ToList();
            return fQuests.FirstOption();
        }

        public bool IsCompleted(Quest quest)
        {
            return completedCastleFloorQuests.Exists((long completedQuestId) => { return completedQuestId == quest.id; });
        }
    }
}
