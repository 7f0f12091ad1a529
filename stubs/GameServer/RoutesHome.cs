// Stand-in for the game server's Home routes (not rebuilt): the notice page and its newer-notice check, the daily login
// bonus (into the present box), the present box (list, receive, history) and the protect setting.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    static partial class Routes
    {
        static void MapHome(WebApplication app)
        {
            // a notice's link to the story album, the only way there from Home
            Api(app, "GET", "notices/", true, (p, f, r) => Page(Master.Items("notices").Select(n => n["time"] + " " + n["title"] + ": " + n["body"]), "<a href=\"uniwebview://scene?name=ScenarioAlbum\">ストーリーアルバム</a>"));
            // "/notices/inquire_newer?lastInquiredTime=…" arrives with its query escaped into the path
            Api(app, "GET", "notices/{**rest}", true, (p, f, r) =>
            {
                var last = Uri.UnescapeDataString((string)r.RouteValues["rest"] ?? "").Split('=').Last();
                var newest = Master.Items("notices").Max(n => (string)n["time"]);
                return Json(r, new { entry = new { status = string.CompareOrdinal(newest, last) > 0 ? "Updated" : "AlreadyRead", lastInquiredTime = Time(DateTime.Now) } });
            });
            Api(app, "POST", "v2.1.0/users/@me/login_bonuses/receive", true, (p, f, r) =>
            {
                object main = null;
                if (p.LoginBonusTime.Date != DateTime.Now.Date)
                {
                    p.LoginBonusTime = DateTime.Now;
                    var days = Master.Items("loginBonuses").ToList();
                    var bonus = days[p.LoginBonusDays++ % days.Count];
                    var present = GiveToPresentBox(p, (string)bonus["itemKind"], Convert.ToInt64(bonus["itemId"]), Convert.ToInt64(bonus["itemCount"]), (string)bonus["name"], "ログインボーナス");
                    main = new { id = bonus["id"], message = bonus["message"], voiceId = bonus["voiceId"], userPresent = PresentEntry(present) };
                }
                return Pack(r, new { entry = new { user = User(p), mainItem = main, eventItem = (object)null, donations = None, advertisements = None, loginBonusReceivedUrls = None } });
            });
            Api(app, "GET", "v1.4.0/users/@me/presents/", true, (p, f, r) => Pack(r, new { entry = p.Presents.Select(PresentEntry).ToList() }));
            Api(app, "GET", "v1.4.0/users/@me/presents/history", true, (p, f, r) => Pack(r, new { entry = p.PresentHistory.Select(x => new { id = x.Id, itemKind = x.ItemKind,
                itemId = x.ItemId, itemCount = x.ItemCount, name = x.Name, description = x.Description, receivedTime = Time(x.DeliveredTime) }).ToList() }));
            Api(app, "POST", "v3.0.0/users/@me/presents/receive", true, (p, f, r) =>
            {
                var ids = f.Keys.Where(k => k.StartsWith("userPresentIds[")).Select(k => (string)f[k]).ToList();
                var chosen = p.Presents.Where(x => ids.Contains(x.Id.ToString())).ToList();
                if (chosen.Count < ids.Count)
                    return Bad("present_not_found");
                var results = new List<object>();
                var monsters = new List<object>();
                foreach (var x in chosen)
                {
                    if (x.ItemKind == "Monster" && p.Monsters.Count + x.ItemCount > p.MaxMonsterStockCount)
                    {
                        results.Add(new { status = "Skip", reason = "MonsterStockFull", userPresent = PresentEntry(x) });
                        continue;
                    }
                    Grant(p, x.ItemKind, x.ItemId, x.ItemCount, monsters);
                    p.Presents.Remove(x);
                    p.PresentHistory.Add(x);
                    x.DeliveredTime = DateTime.Now;
                    results.Add(new { status = "Receive", reason = (string)null, userPresent = PresentEntry(x) });
                }
                return Pack(r, new { entry = new { user = User(p), receivedUserMonsters = monsters, userPresents = p.Presents.Select(PresentEntry).ToList(), results } });
            });
            Api(app, "PUT", "configurations/protect", true, (p, f, r) =>
            {
                p.ProtectRarities = new[] { f["rarity4"] == "true", f["rarity5"] == "true", f["rarity6"] == "true" };
                return Pack(r, new { entry = new { userProtectSetting = Protect(p) } });
            });
        }

        /// <summary>Grants each item of master.json's shape (itemKind, itemId, itemCount: a quest mission's reward, a castle level's
        /// treasures); the monsters got, as the client reads them.</summary>
        static List<object> Grant(Player p, IEnumerable<Dictionary<string, object>> items)
        {
            var monsters = new List<object>();
            foreach (var x in items)
                Grant(p, (string)x["itemKind"], Convert.ToInt64(x["itemId"]), Convert.ToInt64(x["itemCount"]), monsters);
            return monsters;
        }

        /// <summary>Grants an item (a present, a mission reward, a castle treasure); each monster got is added to monsters as the client reads it.</summary>
        static void Grant(Player p, string itemKind, long itemId, long itemCount, List<object> monsters)
        {
            switch (itemKind)
            {
                case "Gold": p.Gold += itemCount; break;
                case "Stone": p.FreeStone += itemCount; break;
                case "GachaPoint": p.GachaPoint += itemCount; break;
                case "QuestPoint": p.QuestPoint += (int)itemCount; break;
                case "AreaKey": p.AreaKeys[itemId] = p.AreaKeys.GetValueOrDefault(itemId) + itemCount; break;
                case "CurrencyItem": p.CurrencyItems[itemId] = p.CurrencyItems.GetValueOrDefault(itemId) + itemCount; break;
                case "Food": p.Foods[itemId] = p.Foods.GetValueOrDefault(itemId) + itemCount; break;
                case "Monster":
                    for (var i = 0; i < itemCount; i++)
                    {
                        var first = !p.Album.Contains(itemId);
                        monsters.Add(new { isFirst = first, isInPresentBox = false, monster = UserMonster(p, p.AddMonster(itemId)) });
                    }
                    break;
            }
        }

        static object Protect(Player p) { return new { rarity4 = p.ProtectRarities[0], rarity5 = p.ProtectRarities[1], rarity6 = p.ProtectRarities[2] }; }

        /// <summary>A monster got while its rarity's auto-protect is on (the account's setting, else the configuration's) comes protected.</summary>
        internal static bool AutoProtected(Player p, long monsterId)
        {
            var rarity = Convert.ToInt32(Master.Find("monsters", monsterId)["rarity"]);
            var set = (Dictionary<string, object>)((Dictionary<string, object>)Config("protectSetting"))["protectSetting"];
            return rarity >= 4 && rarity <= 6 && (p.ProtectRarities != null ? p.ProtectRarities[rarity - 4] : (bool)set["rarity" + rarity]);
        }

        /// <summary>The configuration as the account sees it: the notice page on this server, its own protect setting.</summary>
        static Dictionary<string, object> Configuration(Player p, Microsoft.AspNetCore.Http.HttpRequest r)
        {
            var c = new Dictionary<string, object>((Dictionary<string, object>)Master.Data["configuration"]);
            c["noticeTopUrl"] = r.Scheme + "://" + r.Host + "/" + c["noticeTopUrl"];
            if (p.ProtectRarities != null)
                c["protectSetting"] = new { protectSetting = Protect(p) };
            return c;
        }
    }
}
