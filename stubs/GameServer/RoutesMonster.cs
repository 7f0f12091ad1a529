// Stand-in for the game server's monster routes (not rebuilt): change setting (leader, protection), sell, extend the
// stock, enhance and evolve, with results computed from master.json (monsterParameters, skills, monsterRecipes).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static void MapMonster(WebApplication app)
        {
            Api(app, "PUT", "users/@me/monsters/{id:long}", true, (p, f, r) =>
            {
                var m = OwnMonster(p, r.RouteValues["id"]);
                if (m == null)
                    return Bad("not_found");
                if (f["leader"] == "true")
                    p.LeaderUserMonsterId = m.Id;
                m.Protection = f["protection"] == "true";
                return Json(r, new { entry = User(p) });
            });
            Api(app, "POST", "users/@me/monsters/sell", true, (p, f, r) =>
            {
                var sold = f.Keys.Where(k => k.StartsWith("monsters[")).Select(k => OwnMonster(p, f[k].ToString().Split('_')[0])).ToList();
                if (sold.Any(m => m == null || m.Protection || m.Id == p.LeaderUserMonsterId))
                    return Bad("cannot_sell");
                long gold = sold.Sum(m => MonsterParameterOf(m.MonsterId).baseGold + 50L * m.Level);
                long items = sold.Sum(m => Convert.ToInt64(Master.Find("monsters", m.MonsterId)["sellCurrencyItemQuantity"]));
                var itemId = Master.Long("currentSellCurrencyItemId");
                var item = Master.Find("currencyItems", itemId);
                p.Monsters.RemoveAll(sold.Contains);
                p.Gold += gold;
                p.CurrencyItems[itemId] = p.CurrencyItems.GetValueOrDefault(itemId) + items;
                return Json(r, new { entry = new { gotGold = gold, user = User(p),
                    gotCurrencyItem = new { id = itemId, name = item["name"], description = item["description"], itemCount = items } } });
            });
            Api(app, "POST", "users/max_monster_stock/extend", true, (p, f, r) =>
            {
                var c = (Dictionary<string, object>)Master.Data["configuration"];
                long cost = Convert.ToInt64(c["extendMaxMonsterStockStone"]);
                int count = Convert.ToInt32(c["extendMaxMonsterStockCount"]);
                if (p.MaxMonsterStockCount + count > Convert.ToInt32(c["limitMaxMonsterStock"]))
                    return Bad("stock_limit");
                if (p.Stone + p.FreeStone < cost)
                    return Bad("shortage_stone");
                var before = User(p);
                var free = Math.Min(p.FreeStone, cost);
                p.FreeStone -= free;
                p.Stone -= cost - free;
                p.MaxMonsterStockCount += count;
                return Json(r, new { entry = new { reduceStone = cost, beforeUser = before, afterUser = User(p) } });
            });
            Api(app, "POST", "users/@me/monsters/{id:long}/enhance", true, (p, f, r) =>
            {
                var m = OwnMonster(p, r.RouteValues["id"]);
                var materials = f.Keys.Where(k => k.StartsWith("monsters[")).Select(k => OwnMonster(p, f[k])).ToList();
                if (m == null || materials.Count == 0 || materials.Any(x => x == null || x == m || x.Protection || x.Id == p.LeaderUserMonsterId))
                    return Bad("invalid_material");
                var (exp, gold) = Enhancement(m, materials);
                if (p.Gold < gold)
                    return Bad("shortage_gold");
                var before = UserMonster(p, m);
                p.Gold -= gold;
                p.Monsters.RemoveAll(materials.Contains);
                m.Exp += exp;
                m.Level = MonsterParameterOf(m.MonsterId).levels.Where(l => l.exp <= m.Exp).Max(l => l.level);
                var skills = MonsterSkills(m.MonsterId);
                foreach (var x in materials)
                {
                    var monster = Master.Find("monsters", x.MonsterId);
                    var category = (string)monster["category"];
                    var groups = MonsterSkills(x.MonsterId).Where(s => s != null).Select(s => s["groupId"]).ToList();
                    for (int i = 0; i < 3; i++)
                        if (skills[i] != null && m.SkillLevels[i] < ((List<object>)skills[i]["levels"]).Count && (category == "AllSkillHeart"
                            || category == "SkillHeart" && Equals(monster["element"], Master.Find("monsters", m.MonsterId)["element"]) || groups.Contains(skills[i]["groupId"])))
                            m.SkillLevels[i]++;
                }
                return Json(r, new { entry = new { gotExp = exp, isFever = false, user = User(p), before, after = UserMonster(p, m) } });
            });
            Api(app, "POST", "users/@me/monsters/{id:long}/evolve", true, (p, f, r) =>
            {
                var m = OwnMonster(p, r.RouteValues["id"]);
                var recipe = m == null ? null : Master.Items("monsterRecipes").FirstOrDefault(x => Convert.ToInt64(x["fromMonsterId"]) == m.MonsterId
                    && ((Dictionary<string, object>)x["toMonster"])["id"].ToString() == f["toMonsterId"]);
                if (recipe == null)
                    return Bad("not_found");
                var need = Enumerable.Range(1, 5).Select(i => recipe.GetValueOrDefault("materialMonster" + i) as Dictionary<string, object>)
                    .Where(x => x != null).Select(x => Convert.ToInt64(x["id"])).OrderBy(x => x).ToList();
                var materials = f.Keys.Where(k => k.StartsWith("userMonster")).Select(k => OwnMonster(p, f[k])).ToList();
                if (materials.Any(x => x == null || x == m || x.Protection || x.Id == p.LeaderUserMonsterId) || materials.Distinct().Count() != materials.Count
                    || !materials.Select(x => x.MonsterId).OrderBy(x => x).SequenceEqual(need) || m.Level < MonsterParameterOf(m.MonsterId).levels.Max(l => l.level))
                    return Bad("invalid_material");
                long gold = Convert.ToInt64(recipe["gold"]);
                if (p.Gold < gold)
                    return Bad("shortage_gold");
                var before = UserMonster(p, m);
                var toMonsterId = Convert.ToInt64(f["toMonsterId"]);
                var isFirst = !p.Album.Contains(toMonsterId);
                p.Gold -= gold;
                p.Monsters.RemoveAll(materials.Contains);
                m.MonsterId = toMonsterId;
                m.Level = 1;
                m.Exp = 0;
                m.SkillLevels = new[] { 1, 1, 1 };
                p.Album.Add(toMonsterId);
                return Json(r, new { entry = new { user = User(p), before, after = UserMonster(p, m), isFirst } });
            });
        }

        static PlayerMonster OwnMonster(Player p, object id) { return p.Monsters.FirstOrDefault(m => m.Id.ToString() == id?.ToString()); }

        static List<Dictionary<string, object>> MonsterSkills(long monsterId)
        {
            var monster = Master.Find("monsters", monsterId);
            return new[] { "skill1", "skill2", "skill3" }.Select(k => monster.GetValueOrDefault(k) as Dictionary<string, object>).ToList();
        }

        /// <summary>The monster's row of monsterParameters (by rarity, category and sub-category).</summary>
        static (long baseGrownExp, long enhancementGold, long baseGold, List<(int level, long exp)> levels) MonsterParameterOf(long monsterId)
        {
            var monster = Master.Find("monsters", monsterId);
            var x = Master.Items("monsterParameters").First(q => Equals(q["rarity"], monster["rarity"]) && Equals(q["category"], monster["category"]) && Equals(q["subCategory"], monster["subCategory"]));
            return (Convert.ToInt64(x["baseGrownExp"]), Convert.ToInt64(x["enhancementGold"]), Convert.ToInt64(x["baseGold"]),
                ((List<object>)x["levels"]).Cast<Dictionary<string, object>>().Select(l => (Convert.ToInt32(l["level"]), Convert.ToInt64(l["exp"]))).ToList());
        }

        /// <summary>The experience the materials give (half the base at level 1 up to the base at max level, x1.5 for the same element) and its gold (enhancementGold x level a material).</summary>
        static (long exp, long gold) Enhancement(PlayerMonster m, List<PlayerMonster> materials)
        {
            var element = Master.Find("monsters", m.MonsterId)["element"];
            long exp = 0;
            foreach (var x in materials)
            {
                var q = MonsterParameterOf(x.MonsterId);
                int max = q.levels.Max(l => l.level);
                long start = q.baseGrownExp / 2, grown = x.Level == max ? q.baseGrownExp : x.Level == 1 ? start : (q.baseGrownExp - start) / (max - 1) * (x.Level - 1) + start;
                exp += Equals(Master.Find("monsters", x.MonsterId)["element"], element) ? grown * 15 / 10 : grown;
            }
            return (exp, MonsterParameterOf(m.MonsterId).enhancementGold * m.Level * materials.Count);
        }
    }
}
