// Stand-in for the game server's battle routes (not rebuilt): quest finish (grants master.json's questRewards, the
// helper's gacha points, a completed quest mission's reward and a completed castle level's treasures) and continue
// (spends stones), and friend petition send (the result screen's request to the helper, and the friend screen's).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static void MapBattle(WebApplication app)
        {
            Api(app, "POST", "v1.4.0/users/@me/quests/transaction/finish", true, (p, f, r) =>
                p.QuestTransaction == null || p.QuestTransaction.Id.ToString() != f["transactionId"] ? Bad("not_found") : Pack(r, new { entry = Finish(p) }));
            Api(app, "POST", "v1.4.0/users/@me/quests/transaction/continue", true, (p, f, r) =>
            {
                if (p.QuestTransaction == null || p.QuestTransaction.Id.ToString() != f["transactionId"])
                    return Bad("not_found");
                var cost = Convert.ToInt64(((Dictionary<string, object>)Master.Data["configuration"])["continueUseStone"]);
                if (p.Stone + p.FreeStone < cost)
                    return Bad("not_enough_stone");
                var free = Math.Min(p.FreeStone, cost);
                p.FreeStone -= free;
                p.Stone -= cost - free;
                return Pack(r, new { entry = Transaction(p) });
            });
            Api(app, "POST", "users/@me/petitions/{userId:long}", true, (p, f, r) =>
            {
                var to = GameServerState.Players.GetValueOrDefault(long.Parse((string)r.RouteValues["userId"]));
                if (to == null)
                    return Bad("not_found");
                // friends up to the level's maxFriendCount, pending petitions up to maxPetitionCount (master.json) sent and received
                var max = Master.Long("maxPetitionCount");
                var error = FriendOf(p, to.Id) != null ? "already_friend"
                    : GameServerState.Petitions.Any(x => x.FromId == p.Id && x.ToId == to.Id) ? "already_petitioned"
                    : Full(p) ? "exceed_limit_for_own" : Full(to) ? "exceed_limit_for_other"
                    : GameServerState.Petitions.Count(x => x.FromId == p.Id) >= max ? "exceed_petition_limit_for_own"
                    : GameServerState.Petitions.Count(x => x.ToId == to.Id) >= max ? "exceed_petition_limit_for_other" : null;
                if (error != null)
                    return Bad(error);
                var petition = new Petition { Id = GameServerState.NextId(), FromId = p.Id, ToId = to.Id, Time = DateTime.Now };
                GameServerState.Petitions.Add(petition);
                return Json(r, new { entry = new { id = petition.Id, petitionedTime = Time(petition.Time), user = SimpleUser(to) } });
            });
        }

        /// <summary>Ends the quest in play: the user and each party monster gain the quest's exp and gold, its treasure monsters join the box; the helper's owner is named
        /// and the helper brings the configuration's gacha points (a friend's more, as the helper list shows it); a mission the clear completes grants its reward;
        /// a castle floor that completes its level's floors grants the level's treasures.</summary>
        static object Finish(Player p)
        {
            var t = p.QuestTransaction;
            var quest = Master.Find("quests", t.QuestId);
            var reward = Master.Items("questRewards").FirstOrDefault(x => Convert.ToInt64(x["questId"]) == t.QuestId) ?? new Dictionary<string, object>();
            long Get(string k) => reward.ContainsKey(k) ? Convert.ToInt64(reward[k]) : 0;
            var party = p.Monsters.Where(m => t.UserMonsterIds.Contains(m.Id)).ToList();
            var beforeUser = User(p);
            var beforeMonsters = party.Select(m => UserMonster(p, m)).ToList();
            p.Exp += Get("userExp");
            p.Gold += Get("gold");
            foreach (var m in party)
            {
                m.Exp += Get("monsterExp");
                var monster = Master.Find("monsters", m.MonsterId);
                var levels = Master.Items("monsterParameters").FirstOrDefault(x => Convert.ToInt64(x["rarity"]) == Convert.ToInt64(monster["rarity"]) && (string)x["category"] == (string)monster["category"]);
                if (levels != null)
                    m.Level = ((List<object>)levels["levels"]).Cast<Dictionary<string, object>>().Where(l => Convert.ToInt64(l["exp"]) <= m.Exp).Max(l => Convert.ToInt32(l["level"]));
            }
            var treasures = (reward.GetValueOrDefault("treasureMonsters") as List<object> ?? new List<object>()).Select(id =>
            {
                var isFirst = !p.Album.Contains(Convert.ToInt64(id));
                return new { isFirst, isInPresentBox = false, monster = UserMonster(p, p.AddMonster(Convert.ToInt64(id))) };
            }).ToList();
            var helper = GameServerState.Players.Values.FirstOrDefault(x => x.Id != p.Id && x.Monsters.Any(m => m.Id == t.HelperUserMonsterId));
            var isFriend = helper != null && LentAsFriend(p, helper);
            if (helper != null)
                p.GachaPoint += Convert.ToInt64(Config(isFriend ? "giveGachaPointForFriend" : "giveGachaPointForOther"));
            var castle = (string)Master.Find("areas", Convert.ToInt64(quest["areaId"]))["category"] == "Castle" ? Castle() : null;
            var level = Convert.ToInt32(quest["level"]);
            var completedBefore = Completion(p, level) != null;
            var beforeQuest = QuestOf(p, quest);
            p.ClearedQuests[t.QuestId] = p.ClearedQuests.GetValueOrDefault(t.QuestId) + 1;
            p.QuestTransaction = null;
            var afterQuest = QuestOf(p, quest);
            // a mission this clear completes (QuestFinishResult.JustCompletedMissions) grants its reward
            var before = Missions(beforeQuest);
            var missionRewards = Missions(afterQuest).Where((m, i) => (bool)m["isCompleted"] && !(bool)before[i]["isCompleted"]).Select(m => (Dictionary<string, object>)m["reward"]).ToList();
            var missionMonsters = Grant(p, missionRewards);
            var castleTreasures = castle == null || completedBefore || Completion(p, level) == null ? new List<Dictionary<string, object>>()
                : ((List<object>)((Dictionary<string, object>)Master.Data["castleQuest"])["castleTreasures"]).Cast<Dictionary<string, object>>()
                    .Where(x => (string)x["conditionType"] == "Completed" && Convert.ToInt32(x["conditionValue"]) == level).ToList();
            var castleMonsters = Grant(p, castleTreasures);
            var afterUser = User(p);
            // The answer keeps a tutorial battle's step, from which the result screen leads on (TutorialBattleResultController:
            // Battle1 → Date1, Battle2 → Quest2, Battle3 → Home2); the account's step moves past the result, so a relaunch
            // from there resumes after this battle instead of playing it again.
            p.TutorialStatus = p.TutorialStatus == 1 ? 2 : p.TutorialStatus == 5 ? 7 : p.TutorialStatus == 9 ? 10 : p.TutorialStatus;
            return new { gotUserExp = Get("userExp"), gotMonsterExp = Get("monsterExp"), gotGold = Get("gold"), gotDatePoint = 0,
                beforeUser, afterUser, beforeUserMonsters = beforeMonsters, afterUserMonsters = party.Select(m => UserMonster(p, m)).ToList(),
                treasureUserMonsters = treasures, treasureGotFoods = None, beforeQuest, afterQuest, openedQuests = None,
                missionUserMonsters = missionMonsters, afterUserAreaKeys = AreaKeysOf(p), gotCurrencyItems = None,
                gotMissionCurrencyItems = missionRewards.Where(x => (string)x["itemKind"] == "CurrencyItem").Select(x =>
                {
                    var i = Master.Find("currencyItems", Convert.ToInt64(x["itemId"]));
                    return new { id = i["id"], name = i["name"], description = i["description"], itemCount = x["itemCount"] };
                }).ToList(),
                castle, gotCastleTreasures = castleTreasures, castleTreasureUserMonsters = castleMonsters, gotFoodsByFoodAbility = None,
                gotFoodsByMission = missionRewards.Where(x => (string)x["itemKind"] == "Food").Select(x => new { foodId = x["itemId"], itemCount = x["itemCount"] }).ToList(),
                helperUser = helper == null ? null : new { isFriend, user = SimpleUser(helper) } };
        }
    }
}
