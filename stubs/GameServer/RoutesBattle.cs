// Stand-in for the game server's battle routes (not rebuilt): quest finish (grants master.json's questRewards) and
// continue (spends stones), and friend petition send (the result screen's request to the helper).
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
                if (GameServerState.Petitions.Any(x => x.FromId == p.Id && x.ToId == to.Id))
                    return Bad("already_petitioned");
                var petition = new Petition { Id = GameServerState.NextId(), FromId = p.Id, ToId = to.Id, Time = DateTime.Now };
                GameServerState.Petitions.Add(petition);
                return Json(r, new { entry = new { id = petition.Id, petitionedTime = Time(petition.Time), user = SimpleUser(to) } });
            });
        }

        /// <summary>Ends the quest in play: the user and each party monster gain the quest's exp and gold, its treasure monsters join the box; the helper's owner is named.</summary>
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
            p.ClearedQuests[t.QuestId] = p.ClearedQuests.GetValueOrDefault(t.QuestId) + 1;
            p.QuestTransaction = null;
            return new { gotUserExp = Get("userExp"), gotMonsterExp = Get("monsterExp"), gotGold = Get("gold"), gotDatePoint = 0,
                beforeUser, afterUser = User(p), beforeUserMonsters = beforeMonsters, afterUserMonsters = party.Select(m => UserMonster(p, m)).ToList(),
                treasureUserMonsters = treasures, treasureGotFoods = None, beforeQuest = quest, afterQuest = quest, openedQuests = None,
                missionUserMonsters = None, afterUserAreaKeys = None, gotMissionCurrencyItems = None, gotCurrencyItems = None,
                gotCastleTreasures = None, castleTreasureUserMonsters = None, gotFoodsByFoodAbility = None, gotFoodsByMission = None,
                helperUser = helper == null ? null : new { isFriend = FriendOf(p, helper.Id) != null, user = SimpleUser(helper) } };
        }
    }
}
