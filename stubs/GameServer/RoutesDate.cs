// Stand-in for the game server's date route (not rebuilt): finishing a date spends a date point, draws Good or Great by
// master.json's dateResults rates and grants its love exp and gold; a love level reached first by the race gives its bonus.
// A date that passes love level n plays the date of scenario level n, the one the story album then replays.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    static partial class Routes
    {
        static void MapDate(WebApplication app)
        {
            Api(app, "POST", "users/@me/date/transaction/finish", true, (p, f, r) =>
            {
                var m = p.Monsters.FirstOrDefault(x => x.Id.ToString() == f["userMonsterId"]);
                if (m == null)
                    return Bad("not_found");
                if (p.DatePoint <= 0)
                    return Bad("shortage_date_point");
                var results = Master.Items("dateResults").ToList();
                var roll = Random.Shared.Next(results.Sum(x => Convert.ToInt32(x["rate"])));
                var result = results.First(x => (roll -= Convert.ToInt32(x["rate"])) < 0);
                var race = (string)Master.Find("monsters", m.MonsterId)["race"];
                var raceMax = p.Monsters.Where(x => (string)Master.Find("monsters", x.MonsterId)["race"] == race).Max(x => x.LoveLevel);
                var beforeUser = User(p);
                var before = UserMonster(p, m);
                var level = m.LoveLevel;
                p.DatePoint--;
                p.Gold += Convert.ToInt64(result["gold"]);
                m.LoveExp += Convert.ToInt64(result["loveExp"]);
                m.LoveLevel = Master.Items("loveLevels").Where(l => Convert.ToInt64(l["exp"]) <= m.LoveExp).Max(l => Convert.ToInt32(l["level"]));
                var bonuses = Master.Items("loveLevelBonuses").Where(b => Convert.ToInt32(b["level"]) > raceMax && Convert.ToInt32(b["level"]) <= m.LoveLevel).ToList();
                foreach (var b in bonuses.Where(b => (string)b["kind"] == "Stone"))
                    p.FreeStone += long.Parse((string)b["value"]);
                var spot = Master.Items("dateSpots").Where(s => Convert.ToInt32(s["level"]) <= level).OrderBy(s => Convert.ToInt32(s["level"])).Last();
                return Json(r, new { entry = new { result = result["result"], gotMonsterLoveExp = result["loveExp"], gotMonsterExp = 0, gotGold = result["gold"],
                    gotBonuses = bonuses.Select(b => new { kind = b["kind"], value = b["value"] }).ToList(), playScenarioLevel = m.LoveLevel > level ? m.LoveLevel - 1 : 0,
                    beforeUser, afterUser = User(p), beforeUserMonster = before, afterUserMonster = UserMonster(p, m),
                    treasureUserMonsters = None, treasureQuestPoint = 0, dateSpot = spot, gotCurrencyItems = None, gotFoods = None } });
            });
        }
    }
}
