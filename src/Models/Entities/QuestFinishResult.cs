/*
 * Holds what a finished quest reports: the experience, gold, ticket and item gains, snapshots of
 * the user, monsters and quest from before and after the quest, and what the quest opened. Two
 * read-only properties build values from those fields: OpenedArea wraps the nullable area as an
 * option, and JustCompletedMissions compares the mission lists from before and after.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selririx.Moefan.Models.Entities
{
    public class QuestFinishResult : BaseEntity
    {
        public int gotUserExp = 0;
        public int gotMonsterExp = 0;
        public int gotGold = 0;
        public int gotDatePoint = 0;
        public GotGachaTicket gotGachaTicket = null;
        public User beforeUser = null;
        public User afterUser = null;
        public List<UserMonster> beforeUserMonsters = null;
        public List<UserMonster> afterUserMonsters = null;
        public List<GotUserMonster> treasureUserMonsters = null;
        public List<UserFood> treasureGotFoods = null;
        public UserQuestHelper helperUser = null;
        public Area openedArea = null;
        public List<Quest> openedQuests = null;
        public Quest beforeQuest = null;
        public Quest afterQuest = null;
        public List<GotUserMonster> missionUserMonsters = null;
        /// <summary> 報酬でアンロックした鍵 </summary>
        public List<UserAreaKey> afterUserAreaKeys = null;
        public List<GotCurrencyItem> gotMissionCurrencyItems = null;
        public List<GotCurrencyItem> gotCurrencyItems = null;
        public Castle castle = null;
        public List<CastleTreasure> gotCastleTreasures = null;
        public List<GotUserMonster> castleTreasureUserMonsters = null;
        public List<UserFood> gotFoodsByFoodAbility = null;
        public List<UserFood> gotFoodsByMission = null;

        public Option<Area> OpenedArea
        {
            get
            {
                // A null openedArea gives None, and any other value gives Some of that same area.
                return this.openedArea == null ? new None<Area>() : new Some<Area>(this.openedArea);
            }
        }

        /// <summary>
        /// クエストを完了したことでやっと条件を満たせたミッション
        /// </summary>
        public List<QuestMission> JustCompletedMissions
        {
            get
            {
                // Needs beforeQuest and afterQuest with mission lists. Example: before has mission
                // 1 done and missions 2 and 3 not done; after has 1 and 2 done and 3 not done.
                // incompleteIds is then 2 and 3, and only mission 2 is returned.
                List<long> incompleteIds = this.beforeQuest.missions.FilterNot(m => m.isCompleted).Map(m => m.id.Wrap());
                return this.afterQuest.missions.Filter(m => incompleteIds.Contains(m.id)).Filter(m => m.isCompleted);
            }
        }
    }
}
