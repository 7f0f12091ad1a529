// Stand-in for the game server's tutorial routes (not rebuilt): the tutorial gacha's draw (redrawn at will, kept aside) and
// commit (the kept draw joins the monsters), the free pick of one monster from master.json's tutorialMonsters, and the
// tutorial's end.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static void MapTutorial(WebApplication app)
        {
            Api(app, "POST", "gachas/tutorial/{id}/draw", true, (p, f, r) =>
            {
                var g = Gachas(p).FirstOrDefault(x => Convert.ToInt64(x["id"]) == long.Parse((string)r.RouteValues["id"]));
                if (g == null || p.TutorialStatus == 99)
                    return Bad("not_found");
                var lineUp = (List<object>)g["lineUp"];
                p.TutorialDraw = Enumerable.Range(0, Convert.ToInt32(g["drawingCount"])).Select(i => Convert.ToInt64(lineUp[Random.Shared.Next(lineUp.Count)])).ToList();
                return Pack(r, new { entry = new { user = User(p), drawTradePatternMethod = Trade(g)["method"], gachas = Gachas(p).Select(x => GachaEntry(p, x)).ToList(),
                    gotUserMonsters = p.TutorialDraw.Select(m => new { isFirst = !p.Album.Contains(m), isInPresentBox = false,
                        monster = UserMonster(p, new PlayerMonster { MonsterId = m, Level = 1, LoveLevel = 1, GotTime = DateTime.Now, FoodAbilityIds = new List<long>() }) }).ToList() } });
            });
            Api(app, "POST", "gachas/tutorial/{id}/commit", true, (p, f, r) =>
            {
                object done;
                if (p.GachaTokens.TryGetValue(f["token"].ToString(), out done))
                    return Pack(r, done);
                var ids = f.Keys.Where(k => k.StartsWith("monsterIds[")).OrderBy(k => int.Parse(k.Substring(11).TrimEnd(']'))).Select(k => long.Parse(f[k])).ToList();
                if (p.TutorialDraw == null || !ids.SequenceEqual(p.TutorialDraw))
                    return Bad("not_found");
                var got = ids.Select(m => new { isFirst = !p.Album.Contains(m), isInPresentBox = false, monster = UserMonster(p, p.AddMonster(m)) }).ToList();
                p.TutorialDraw = null;
                done = new { entry = new { user = User(p), drawTradePatternMethod = "Stone", gotUserMonsters = got, gachas = Gachas(p).Select(x => GachaEntry(p, x)).ToList() } };
                p.GachaTokens[f["token"].ToString()] = done;
                return Pack(r, done);
            });
            Api(app, "GET", "gachas/tutorial/list", true, (p, f, r) => Pack(r, new { entry = TutorialMonsters(p).Select(m => Master.Find("monsters", m)).ToList() }));
            Api(app, "POST", "gachas/tutorial/commit", true, (p, f, r) =>
            {
                var id = long.Parse(f["monsterId"]);
                if (!TutorialMonsters(p).Contains(id))
                    return Bad("not_found");
                p.TutorialPicked = true;
                p.TutorialStatus = 16; // the step after the pick (MonsterSelect1Result)
                var first = !p.Album.Contains(id);
                return Pack(r, new { entry = new { gotUserMonster = new { isFirst = first, isInPresentBox = false, monster = UserMonster(p, p.AddMonster(id)) }, user = User(p) } });
            });
            Api(app, "PUT", "users/@me/finish_tutorial", true, (p, f, r) =>
            {
                p.TutorialStatus = 99;
                return Json(r, new { entry = User(p) });
            });
        }

        /// <summary>The monsters offered for the free pick: none once one was picked.</summary>
        static IEnumerable<long> TutorialMonsters(Player p)
        {
            return p.TutorialPicked ? Enumerable.Empty<long>() : Master.List("tutorialMonsters").Select(Convert.ToInt64);
        }
    }
}
