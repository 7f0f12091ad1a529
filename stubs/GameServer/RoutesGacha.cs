// Stand-in for the game server's gacha routes (not rebuilt): the list, the line-up, the draw, and the group's notice and
// rates pages, from master.json's gachas.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static void MapGacha(WebApplication app)
        {
            Api(app, "GET", "v2.1.0/gachas/", true, (p, f, r) => Pack(r, new { entry = new {
                banners = Master.Items("banners").Where(b => (string)b["category"] == "Gacha").ToList(),
                gachas = Gachas(p).Select(g => GachaEntry(p, g)).ToList(),
                gachaDisplayGroupBanners = Master.List("gachaDisplayGroupBanners"), advertisements = None,
                displayTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } }));
            Api(app, "GET", "gachas/{group}/lineUp/{time}", true, (p, f, r) => Pack(r, new { entry = Gachas(p)
                .Where(g => (string)g["displayGroup"] == (string)r.RouteValues["group"]).SelectMany(g => (List<object>)g["lineUp"])
                .Distinct().Select(id => Master.Find("monsters", Convert.ToInt64(id))).ToList() }));
            Api(app, "POST", "gachas/{id}/draw", true, (p, f, r) => Draw(p, f, r));
            // the pages the web view shows: a group's notice (its gachas) and its rates (each line-up monster equally likely, as Draw picks)
            Api(app, "GET", "notices/gacha/{group}", true, (p, f, r) => Page(Gachas(p).Where(g => (string)g["displayGroup"] == (string)r.RouteValues["group"])
                .Select(g => g["name"] + ": " + g["description"] + " (" + Trade(g)["name"] + " " + Trade(g)["cost"] + ")")));
            Api(app, "GET", "gachas/{group}/lineUpRates/{time}", true, (p, f, r) => Page(Gachas(p).Where(g => (string)g["displayGroup"] == (string)r.RouteValues["group"])
                .SelectMany(g => ((List<object>)g["lineUp"]).GroupBy(Convert.ToInt64).Select(m => g["name"] + ": " + Master.Find("monsters", m.Key)["name"]
                    + " " + (100.0 * m.Count() / ((List<object>)g["lineUp"]).Count).ToString("0.00") + "%"))));
        }

        /// <summary>The gachas the player sees: of a step-up group only the step that comes next.</summary>
        static IEnumerable<Dictionary<string, object>> Gachas(Player p)
        {
            var all = Master.Items("gachas").ToList();
            return all.Where(g =>
            {
                var group = (string)g["displayGroup"];
                var steps = all.Count(x => (string)x["displayGroup"] == group && Convert.ToInt64(x["step"]) > 0);
                return Convert.ToInt64(g["step"]) == 0 || Convert.ToInt64(g["step"]) == p.GachaSteps.GetValueOrDefault(group) % steps + 1;
            });
        }

        static IResult Page(IEnumerable<string> lines, string links = "")
        {
            return new Reply(System.Text.Encoding.UTF8.GetBytes("<html><body>" + string.Concat(lines.Select(l => "<p>" + System.Net.WebUtility.HtmlEncode(l) + "</p>")) + links + "</body></html>"), "text/html", 200);
        }

        static Dictionary<string, object> Trade(Dictionary<string, object> g) { return (Dictionary<string, object>)g["tradePatternType"]; }

        /// <summary>A paid-stone-once gacha may be drawn once a day.</summary>
        static bool ExecutableToday(Player p, Dictionary<string, object> g)
        {
            DateTime last;
            return (string)Trade(g)["method"] != "PaidStoneOnce" || !p.GachaDraws.TryGetValue(Convert.ToInt64(g["id"]), out last) || last.Date != DateTime.Now.Date;
        }

        static object GachaEntry(Player p, Dictionary<string, object> g)
        {
            var t = Trade(g);
            return new { id = g["id"], name = g["name"], description = g["description"], isFirst = !p.GachaDraws.ContainsKey(Convert.ToInt64(g["id"])),
                displayGroup = g["displayGroup"], closeRemainingSeconds = 0L, drawingCount = g["drawingCount"], step = g["step"],
                tradePatternType = new { method = t["method"], name = t["name"], cost = t["cost"], firstCost = t["firstCost"], ownedAmount = Owned(p, (string)t["method"]),
                    executableToday = ExecutableToday(p, g) } };
        }

        /// <summary>What the player holds of the method's currency.</summary>
        static long Owned(Player p, string method)
        {
            return method == "Stone" ? p.Stone + p.FreeStone : method == "PaidStoneOnce" ? p.Stone : method == "GachaPoint" ? p.GachaPoint : 0;
        }

        /// <summary>Takes the cost (the first draw's cost the first time) from the method's currency, or refuses; then draws
        /// drawingCount monsters from the line-up into the player's monsters. A token already answered gets the same answer.</summary>
        static IResult Draw(Player p, IFormCollection f, HttpRequest r)
        {
            object done;
            if (p.GachaTokens.TryGetValue(f["token"].ToString(), out done))
                return Json(r, done);
            var id = long.Parse((string)r.RouteValues["id"]);
            var g = Gachas(p).FirstOrDefault(x => Convert.ToInt64(x["id"]) == id);
            if (g == null || (string)Trade(g)["method"] != f["method"] || !ExecutableToday(p, g))
                return Bad("not_found");
            var method = (string)Trade(g)["method"];
            var cost = Convert.ToInt64(Trade(g)[p.GachaDraws.ContainsKey(id) ? "cost" : "firstCost"]);
            if (Owned(p, method) < cost)
                return Bad("not_enough_" + method, "確認", "所持" + Trade(g)["name"] + "が不足しています。");
            if (method == "GachaPoint")
                p.GachaPoint -= cost;
            else
            {
                var free = method == "Stone" ? Math.Min(p.FreeStone, cost) : 0;
                p.FreeStone -= free;
                p.Stone -= cost - free;
            }
            var lineUp = (List<object>)g["lineUp"];
            var got = Enumerable.Range(0, Convert.ToInt32(g["drawingCount"])).Select(i =>
            {
                var monsterId = Convert.ToInt64(lineUp[Random.Shared.Next(lineUp.Count)]);
                var first = !p.Album.Contains(monsterId);
                return new { isFirst = first, isInPresentBox = false, monster = UserMonster(p, p.AddMonster(monsterId)) };
            }).ToList();
            p.GachaDraws[id] = DateTime.Now;
            if (Convert.ToInt64(g["step"]) > 0)
                p.GachaSteps[(string)g["displayGroup"]] = p.GachaSteps.GetValueOrDefault((string)g["displayGroup"]) + 1;
            done = new { entry = new { user = User(p), drawTradePatternMethod = method, gotUserMonsters = got,
                gachas = Gachas(p).Select(x => GachaEntry(p, x)).ToList() } };
            p.GachaTokens[f["token"].ToString()] = done;
            return Json(r, done);
        }
    }
}
