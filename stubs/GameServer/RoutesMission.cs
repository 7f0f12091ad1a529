// Stand-in for the game server's mission routes (not rebuilt): master.json's mission set loops, each item's progress
// counted from the account's state (its condition: login, monsters, friends, quests), and the reward of a cleared
// item taken into the present box.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    static partial class Routes
    {
        static void MapMission(WebApplication app)
        {
            Api(app, "GET", "users/@me/missions/", true, (p, f, r) => Pack(r, new { entry = new { missionSetLoops = MissionSetLoops(p) } }));
            Api(app, "POST", "users/@me/missions/receive_reward", true, (p, f, r) =>
            {
                var items = OpenMissionItems().ToDictionary(x => Convert.ToInt64(x.item["id"]));
                var ids = f.Keys.Where(k => k.StartsWith("resultIds[")).Select(k => long.Parse(f[k])).ToList();
                if (ids.Count == 0 || ids.Any(id => !items.ContainsKey(id) || MissionStatus(p, items[id].item, items[id].start) != "ClearedAndRewardNotReceived"))
                    return Bad("invalid_result");
                var rewards = ids.Select(id =>
                {
                    p.MissionsReceived.Add(id + "@" + Time(items[id].start));
                    var reward = (Dictionary<string, object>)((Dictionary<string, object>)items[id].item["mission"])["reward"];
                    GiveToPresentBox(p, (string)reward["itemKind"], Convert.ToInt64(reward["itemId"]), Convert.ToInt64(reward["itemAmount"]), (string)reward["name"], "ミッション報酬");
                    return reward;
                }).ToList();
                return Pack(r, new { entry = new { missionSetLoops = MissionSetLoops(p), receivedRewards = rewards } });
            });
        }

        /// <summary>Daily loops run from today 0:00, weekly ones from this Monday, the others always.</summary>
        static (DateTime start, DateTime end) MissionPeriod(string loopKind)
        {
            var today = DateTime.Today;
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            return loopKind == "Daily" ? (today, today.AddDays(1)) : loopKind == "Weekly" ? (monday, monday.AddDays(7)) : (new DateTime(2000, 1, 1), new DateTime(2100, 1, 1));
        }

        static IEnumerable<(Dictionary<string, object> item, DateTime start)> OpenMissionItems()
        {
            return Master.Items("missionSetLoops").SelectMany(l => ((List<object>)l["missionSetItems"]).Cast<Dictionary<string, object>>()
                .Select(x => (x, MissionPeriod((string)l["loopKind"]).start)));
        }

        static long MissionProgress(Player p, Dictionary<string, object> item)
        {
            switch ((string)item["condition"])
            {
                case "login": return 1;
                case "monsters": return p.Monsters.Count;
                case "friends": return FriendshipsOf(p).Count();
                case "quests": return p.ClearedQuests.Values.Sum();
                default: return 0;
            }
        }

        static string MissionStatus(Player p, Dictionary<string, object> item, DateTime start)
        {
            if (p.MissionsReceived.Contains(item["id"] + "@" + Time(start)))
                return "ClearedAndRewardReceived";
            var required = long.Parse((string)((Dictionary<string, object>)item["mission"])["requiredValue"]);
            return MissionProgress(p, item) >= required ? "ClearedAndRewardNotReceived" : "NotClearedAndRewardNotReceived";
        }

        static List<object> MissionSetLoops(Player p)
        {
            return Master.Items("missionSetLoops").Select(l =>
            {
                var (start, end) = MissionPeriod((string)l["loopKind"]);
                return (object)new { loopKind = l["loopKind"], startTime = Time(start), endTime = Time(end),
                    missionSetItems = ((List<object>)l["missionSetItems"]).Cast<Dictionary<string, object>>().Select(x => new { id = x["id"], displayOrder = x["displayOrder"],
                        mission = x["mission"], progress = new { id = x["id"], value = MissionProgress(p, x).ToString(), conditionalValue = (string)null, valueUpdatedTime = Time(DateTime.Now) },
                        result = new { id = x["id"], userId = p.Id, startTime = Time(start), status = MissionStatus(p, x, start) } }).ToList() };
            }).ToList();
        }

        /// <summary>Puts a reward into the account's present box.</summary>
        static PlayerPresent GiveToPresentBox(Player p, string itemKind, long itemId, long itemCount, string name, string description)
        {
            var present = new PlayerPresent { Id = GameServerState.NextId(), ItemKind = itemKind, ItemId = itemId, ItemCount = itemCount, Name = name, Description = description };
            p.Presents.Add(present);
            return present;
        }

        /// <summary>A present as the client's UserPresent reads it.</summary>
        static object PresentEntry(PlayerPresent x)
        {
            return new { id = x.Id, itemKind = x.ItemKind, itemId = x.ItemId, itemCount = x.ItemCount, monsterLevel = 1, monsterLifePointPlus = 0, monsterAttackPowerPlus = 0,
                monsterCurePowerPlus = 0, monsterSpeedPlus = 0, name = x.Name, description = x.Description, expiryTime = (string)null, deliveredTime = Time(x.DeliveredTime) };
        }
    }
}
