// Stand-in for the game server's quest and castle routes (not rebuilt): area unlock with a key, quest-point recovery
// with stones, the helper list, the quest transaction start, and the castle ("castleQuest" in master.json: its floors
// are the areas of category Castle) with its ranking (a player's rank in it: User.currentCastleCompletedRank) and each
// ranked player's completing party.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static void MapQuest(WebApplication app)
        {
            Api(app, "POST", "users/@me/areas/{areaId:long}/unlock", true, (p, f, r) =>
            {
                var area = Master.Find("areas", long.Parse((string)r.RouteValues["areaId"]));
                var key = area?.GetValueOrDefault("areaKey") as Dictionary<string, object>;
                if (key == null)
                    return Bad("not_found");
                var keyId = Convert.ToInt64(key["id"]);
                if (p.AreaKeys.GetValueOrDefault(keyId) < 1 || f["areaKeyCount"] != p.AreaKeys[keyId].ToString())
                    return Bad("shortage_area_key");
                p.AreaKeys[keyId]--;
                var seconds = Master.Long("areaUnlockSeconds");
                p.AreaUnlocks[Convert.ToInt64(area["id"])] = DateTime.Now.AddSeconds(seconds);
                return Json(r, new { entry = new { areaId = area["id"], unlockRemainingSeconds = seconds, permanentUnlock = false } });
            });
            Api(app, "POST", "users/quest_point/recover", true, (p, f, r) =>
            {
                var cost = Convert.ToInt64(Config("recoverQuestPointStone"));
                if (p.QuestPoint >= Convert.ToInt32(Level(p, 0)["maxQuestPoint"]))
                    return Bad("already_recovered");
                if (p.Stone + p.FreeStone < cost)
                    return Bad("shortage_stone");
                var beforeUser = User(p);
                var free = Math.Min(p.FreeStone, cost);
                p.FreeStone -= free;
                p.Stone -= cost - free;
                p.QuestPoint = Convert.ToInt32(Level(p, 0)["maxQuestPoint"]);
                return Json(r, new { entry = new { reduceStone = cost, beforeUser, afterUser = User(p) } });
            });
            // friends first, then other recent players; before the tutorial's end the players to befriend (RoutesFriend.cs) lend
            // their leaders as friends, so the tutorial's helper step has a helper to pick
            Api(app, "GET", "v1.4.0/users/@me/quests/helpers/", true, (p, f, r) => Pack(r, new { entry = GameServerState.Players.Values
                .Where(x => x.Id != p.Id && x.Monsters.Count > 0).Select(x => new { isFriend = LentAsFriend(p, x), user = x })
                .OrderByDescending(x => x.isFriend).ThenByDescending(x => x.user.LastAccess).Take(20)
                .Select(x => new { x.isFriend, user = SimpleUser(x.user) }).ToList() }));
            Api(app, "POST", "v4.0.0/users/@me/quests/transaction/start", true, (p, f, r) => StartQuest(p, f, r));
            Api(app, "GET", "users/@me/castle_quests/", true, (p, f, r) => Pack(r, new { entry = CastleInfo(p) }));
            Api(app, "GET", "users/@me/castle_quests/{castleId:long}/ranking", true, (p, f, r) =>
            {
                if (CastleId(r) == null)
                    return Bad("not_found");
                return Pack(r, new { entry = CastleLevels().Select(level => new { level, users = CastleRanking(level)
                    .Select(x => new { id = x.Player.Id, nickname = x.Player.Nickname, level = Level(x.Player, 0)["level"], firstCompletedTime = Time(x.Time),
                        leaderUserMonster = UserMonster(x.Player, x.Player.Monsters.First(m => m.Id == x.Player.LeaderUserMonsterId)) }).ToList() }).ToList() });
            });
            Api(app, "GET", "users/{userId:long}/castle_quests/{castleId:long}/members/", true, (p, f, r) =>
            {
                var u = GameServerState.Players.GetValueOrDefault(long.Parse((string)r.RouteValues["userId"]));
                if (u == null || CastleId(r) == null)
                    return Bad("not_found");
                var done = FloorQuests().Select(q => Completion(u, Convert.ToInt32(q["level"]))).Where(x => x != null).OrderBy(x => x.Value.Time).LastOrDefault();
                return Pack(r, new { entry = done == null ? new List<object>() : u.Monsters.Where(m => done.Value.Team.Contains(m.Id)).Select(m => UserMonster(u, m)).ToList() });
            });
        }

        /// <summary>A helper lent as a friend: a friend, or before the tutorial's end one of the players to befriend.</summary>
        static bool LentAsFriend(Player p, Player x) { return FriendOf(p, x.Id) != null || p.TutorialStatus != 99 && FriendUsers.Contains(x); }

        /// <summary>A new account's area keys: master.json's newUser.areaKeys (key id → count).</summary>
        internal static Dictionary<long, long> NewUserAreaKeys()
        {
            return ((Dictionary<string, object>)((Dictionary<string, object>)Master.Data["newUser"])["areaKeys"]).ToDictionary(kv => long.Parse(kv.Key), kv => Convert.ToInt64(kv.Value));
        }

        static object Config(string key) { return ((Dictionary<string, object>)Master.Data["configuration"])[key]; }

        static object AreaKeysOf(Player p)
        {
            return p.AreaKeys.Select(k => new { count = k.Value, areaKey = Master.Find("areaKeys", k.Key) }).ToList();
        }

        static object UnlocksOf(Player p)
        {
            return p.AreaUnlocks.Where(u => u.Value > DateTime.Now)
                .Select(u => new { areaId = u.Key, unlockRemainingSeconds = (long)(u.Value - DateTime.Now).TotalSeconds, permanentUnlock = false }).ToList();
        }

        /// <summary>The helper's monster joins the party the transaction hands the battle.</summary>
        static IEnumerable<object> HelperMonster(QuestTransactionState t)
        {
            var owner = GameServerState.Players.Values.FirstOrDefault(x => x.Monsters.Any(m => m.Id == t.HelperUserMonsterId));
            return owner == null ? Enumerable.Empty<object>() : new[] { UserMonster(owner, owner.Monsters.First(m => m.Id == t.HelperUserMonsterId)) };
        }

        static IResult StartQuest(Player p, IFormCollection f, HttpRequest r)
        {
            long id;
            var quest = long.TryParse(f["questId"], out id) ? Master.Find("quests", id) : null;
            var area = quest == null ? null : Master.Find("areas", Convert.ToInt64(quest["areaId"]));
            if (area == null || !Opened(area) || (string)area["category"] == "Castle" && (f["castleId"] != Castle()["id"].ToString() || !Opened(Castle())))
                return Bad("not_found");
            if (area.ContainsKey("areaKey") && p.AreaUnlocks.GetValueOrDefault(Convert.ToInt64(area["id"])) <= DateTime.Now)
                return Bad("area_locked");
            var team = f.Keys.Where(k => k.StartsWith("monsters[")).Select(k => long.Parse(f[k])).ToList();
            long helper = 0;
            if (team.Count == 0 || team.Any(m => !p.Monsters.Any(x => x.Id == m)) || f.ContainsKey("friendMonster") && !long.TryParse(f["friendMonster"], out helper))
                return Bad("bad_monsters");
            var cost = Convert.ToInt32(quest["questPoint"]);
            if (p.QuestPoint < cost)
                return Bad("shortage_quest_point");
            p.QuestPoint -= cost;
            var questId = Convert.ToInt64(quest["id"]);
            if ((string)area["category"] == "Castle" && !p.ClearedQuests.ContainsKey(questId))
                p.CastleRuns[questId] = (DateTime.Now, team);
            // The server keeps the tutorial's step: a quest started before the tutorial's end is its first, second or third
            // battle (Battle1, Battle2, Battle3) by the quests won so far; its finish moves the step past the result (Finish).
            var won = p.ClearedQuests.Values.Sum();
            if (p.TutorialStatus != 99)
                p.TutorialStatus = won < 1 ? 1 : won < 2 ? 5 : 9;
            p.QuestTransaction = new QuestTransactionState { Id = GameServerState.NextId(), QuestId = questId, UserMonsterIds = team,
                HelperUserMonsterId = helper, ExpiryTime = DateTime.Now.AddDays(1) };
            return Pack(r, new { entry = Transaction(p) });
        }

        static bool Opened(Dictionary<string, object> x)
        {
            return DateTime.Parse((string)x["openTime"]) <= DateTime.Now && DateTime.Now < DateTime.Parse((string)x["closeTime"]);
        }

        static Dictionary<string, object> Castle() { return (Dictionary<string, object>)((Dictionary<string, object>)Master.Data["castleQuest"])["castle"]; }

        static object CastleId(HttpRequest r) { return (string)r.RouteValues["castleId"] == Castle()["id"].ToString() ? r.RouteValues["castleId"] : null; }

        static List<Dictionary<string, object>> FloorQuests()
        {
            var floors = Master.Items("areas").Where(a => (string)a["category"] == "Castle").Select(a => a["id"]).ToList();
            return Master.Items("quests").Where(q => floors.Contains(q["areaId"])).ToList();
        }

        /// <summary>When and with whom p finished every floor of the level: the last start among its floor quests, once all are cleared.</summary>
        static (DateTime Time, List<long> Team)? Completion(Player p, int level)
        {
            var ids = FloorQuests().Where(q => Convert.ToInt32(q["level"]) == level).Select(q => Convert.ToInt64(q["id"])).ToList();
            if (ids.Count == 0 || !ids.All(q => p.ClearedQuests.ContainsKey(q) && p.CastleRuns.ContainsKey(q)))
                return null;
            return ids.Select(q => p.CastleRuns[q]).OrderBy(x => x.Time).Last();
        }

        static IEnumerable<int> CastleLevels() { return FloorQuests().Select(q => Convert.ToInt32(q["level"])).Distinct().OrderBy(l => l); }

        /// <summary>The players who finished every floor of the level, the first to finish first.</summary>
        static List<(Player Player, DateTime Time)> CastleRanking(int level)
        {
            return GameServerState.Players.Values.Select(x => (x, done: Completion(x, level))).Where(x => x.done != null).OrderBy(x => x.done.Value.Time)
                .Select(x => (x.x, x.done.Value.Time)).ToList();
        }

        /// <summary>A player's castle badge: its best place in the ranking of a level it finished (NotRanked before it finishes one).</summary>
        static string CastleRank(Player p)
        {
            return CastleLevels().Select(l => CastleRanking(l).FindIndex(x => x.Player == p)).Where(i => i >= 0).OrderBy(i => i)
                .Select(i => i < 3 ? new[] { "RankFirst", "RankSecond", "RankThird" }[i] : "RankOthers").DefaultIfEmpty("NotRanked").First();
        }

        static object CastleInfo(Player p)
        {
            var quests = FloorQuests();
            Func<Dictionary<string, object>, IEnumerable<Dictionary<string, object>>> monsters = w => Enumerable.Range(1, Convert.ToInt32(w["monsterCount"]))
                .Select(i => (Dictionary<string, object>)((Dictionary<string, object>)((Dictionary<string, object>)w["appearMonster" + i])["monster"])["monster"]);
            return new { castle = Castle(), castleTreasures = ((Dictionary<string, object>)Master.Data["castleQuest"])["castleTreasures"],
                castleFloors = Master.Items("areas").Where(a => (string)a["category"] == "Castle").ToList(), castleFloorQuests = quests,
                castleFloorQuestMonsters = quests.SelectMany(q => ((List<object>)q["waves"]).Cast<Dictionary<string, object>>().SelectMany(monsters))
                    .GroupBy(m => m["id"]).Select(g => g.First()).ToList(),
                castleFloorLastBattleQuestMonsters = quests.Select(q => new { questId = q["id"],
                    monsterIds = monsters(((List<object>)q["waves"]).Cast<Dictionary<string, object>>().Last()).Select(m => m["id"]).ToList() }).ToList(),
                completedCastleFloorQuests = quests.Select(q => Convert.ToInt64(q["id"])).Where(p.ClearedQuests.ContainsKey).ToList(), advertisements = None };
        }
    }
}
