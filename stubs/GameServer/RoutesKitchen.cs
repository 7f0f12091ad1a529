// Stand-in for the game server's kitchen and dining routes (not rebuilt): cooking master, the user's kitchen and foods,
// start / remaining time / skip / receive, pot release, and a monster eating a food. Cooking ends are counted on the
// server's clock (GameServerState.Now).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public class KitchenState
    {
        public long Id = GameServerState.NextId(), Exp;
        public bool AlreadyCooked;
        public List<KitchenSpaceState> Spaces = new List<KitchenSpaceState> { new KitchenSpaceState { Number = 1 } };

        /// <summary>The foods a new account starts with (master newUser.foods).</summary>
        public static Dictionary<long, long> StartFoods()
        {
            var foods = (Dictionary<string, object>)((Dictionary<string, object>)Master.Data["newUser"])["foods"];
            return foods.ToDictionary(kv => long.Parse(kv.Key), kv => Convert.ToInt64(kv.Value));
        }
    }

    public class KitchenSpaceState
    {
        public long Id = GameServerState.NextId(), RecipeId;
        public int Number;
        public DateTime End;    // cooking end on the server's clock
    }

    static partial class Routes
    {
        static void MapKitchen(WebApplication app)
        {
            Api(app, "GET", "users/@me/kitchens/", true, (p, f, r) => Pack(r, new { entry = Kitchen(p) }));
            Api(app, "GET", "users/@me/foods/", true, (p, f, r) => Pack(r, new { entry = Foods(p, p.Foods.Where(x => x.Value > 0).Select(x => x.Key)) }));
            Api(app, "POST", "users/@me/kitchens/{space}/create/{recipe}", true, (p, f, r) =>
            {
                var s = Space(p, r);
                var recipe = Cooking("cookingRecipes").FirstOrDefault(x => Convert.ToInt64(x["id"]) == long.Parse((string)r.RouteValues["recipe"]));
                if (s == null || recipe == null || s.RecipeId != 0)
                    return Bad("not_found");
                var materials = ((List<object>)recipe["materialFoods"]).Cast<Dictionary<string, object>>()
                    .GroupBy(m => Convert.ToInt64(m["id"])).ToDictionary(g => g.Key, g => g.Sum(m => Convert.ToInt64(m["count"])));
                if (Convert.ToInt64(KitchenLevel(p, 0)["level"]) < Convert.ToInt64(recipe["conditionKitchenLevel"]))
                    return Bad("kitchen_level_shortage");
                if (p.Gold < Convert.ToInt64(recipe["gold"]) || materials.Any(m => p.Foods.GetValueOrDefault(m.Key) < m.Value))
                    return Bad("shortage");
                p.Gold -= Convert.ToInt64(recipe["gold"]);
                foreach (var m in materials)
                    p.Foods[m.Key] -= m.Value;
                s.RecipeId = Convert.ToInt64(recipe["id"]);
                s.End = GameServerState.Now.AddMinutes(Convert.ToInt64(recipe["requireMinutes"]));
                return Pack(r, new { entry = new { afterUser = User(p), consumedUserFoods = Foods(p, materials.Keys), spaces = Spaces(p) } });
            });
            Api(app, "GET", "users/@me/kitchens/{space}/remaining_time", true, (p, f, r) =>
            {
                var s = Space(p, r);
                return s == null || s.RecipeId == 0 ? Bad("not_found")
                    : Pack(r, new { entry = new { cookingEndRemainingSeconds = Remaining(s), needStone = SkipStone(s) } });
            });
            Api(app, "POST", "users/@me/kitchens/{space}/skip", true, (p, f, r) =>
            {
                var s = Space(p, r);
                if (s == null || s.RecipeId == 0 || Remaining(s) == 0)
                    return Bad("not_found");
                if (!Spend(p, SkipStone(s)))
                    return Bad("stone_shortage");
                s.End = GameServerState.Now;
                return Pack(r, new { entry = new { afterUser = User(p), spaces = Spaces(p) } });
            });
            Api(app, "POST", "users/@me/kitchens/{space}/receive", true, (p, f, r) =>
            {
                var s = Space(p, r);
                if (s == null || s.RecipeId == 0 || Remaining(s) > 0)
                    return Bad("not_finished");
                var recipe = Cooking("cookingRecipes").First(x => Convert.ToInt64(x["id"]) == s.RecipeId);
                var foodId = Convert.ToInt64(recipe["foodId"]);
                p.Foods[foodId] = p.Foods.GetValueOrDefault(foodId) + 1;
                p.Kitchen.Exp += Convert.ToInt64(recipe["exp"]);
                p.Kitchen.AlreadyCooked = true;
                s.RecipeId = 0;
                return Pack(r, new { entry = new { kitchen = Kitchen(p), receivedUserFood = Foods(p, new[] { foodId })[0] } });
            });
            Api(app, "POST", "users/@me/kitchens/release", true, (p, f, r) =>
            {
                var conf = (Dictionary<string, object>)Master.Data["configuration"];
                var count = p.Kitchen.Spaces.Count;
                var need = Convert.ToInt64(conf[count == 1 ? "spaceReleaseOneNeedStone" : "spaceReleaseTwoNeedStone"]);
                if (count >= Convert.ToInt64(conf["maxKitchenSpaceNumber"]) || long.Parse(f["stone"]) != need)
                    return Bad("invalid_space");
                if (!Spend(p, need))
                    return Bad("stone_shortage");
                p.Kitchen.Spaces.Add(new KitchenSpaceState { Number = count + 1 });
                return Pack(r, new { entry = new { afterUser = User(p), kitchen = Kitchen(p) } });
            });
            Api(app, "POST", "users/@me/monsters/{id}/eat", true, (p, f, r) =>
            {
                var m = p.Monsters.FirstOrDefault(x => x.Id.ToString() == (string)r.RouteValues["id"]);
                var foodId = long.Parse(f["foodId"]);
                var food = Cooking("foods").FirstOrDefault(x => Convert.ToInt64(x["id"]) == foodId);
                var slot = int.Parse(f["foodAbilitySpaceNo"]) - 1;
                if (m == null || food == null || food["foodAbilityGroup"] == null || p.Foods.GetValueOrDefault(foodId) < 1
                    || slot < 0 || slot >= m.FoodAbilityIds.Count || m.FoodAbilityIds[slot] < 0)
                    return Bad("not_found");
                var before = UserMonster(p, m);
                var beforeFood = Foods(p, new[] { foodId })[0];
                // the food's ability group: one level up if the slot already holds it, else its first level
                var group = ((Dictionary<string, object>)food["foodAbilityGroup"])["id"];
                var abilities = Cooking("foodAbilities").Where(a => Equals(((Dictionary<string, object>)a["foodAbilityGroup"])["id"], group)).OrderBy(a => Convert.ToInt64(a["level"])).ToList();
                var held = abilities.FindIndex(a => Convert.ToInt64(a["id"]) == m.FoodAbilityIds[slot]);
                m.FoodAbilityIds[slot] = Convert.ToInt64(abilities[Math.Min(held + 1, abilities.Count - 1)]["id"]);
                p.Foods[foodId]--;
                return Pack(r, new { entry = new { foodAbilitySpaceNo = slot + 1, beforeUserMonster = before, afterUserMonster = UserMonster(p, m),
                    beforeUserFood = beforeFood, afterUserFood = Foods(p, new[] { foodId })[0] } });
            });
        }

        static IEnumerable<Dictionary<string, object>> Cooking(string name)
        {
            return ((List<object>)((Dictionary<string, object>)Master.Data["cooking"])[name]).Cast<Dictionary<string, object>>();
        }

        static long Remaining(KitchenSpaceState s) { return s.RecipeId == 0 ? 0 : (long)Math.Max(0, Math.Ceiling((s.End - GameServerState.Now).TotalSeconds)); }

        // one stone a started minute
        static long SkipStone(KitchenSpaceState s) { return (Remaining(s) + 59) / 60; }

        static bool Spend(Player p, long stone)
        {
            if (p.FreeStone + p.Stone < stone)
                return false;
            var free = Math.Min(p.FreeStone, stone);
            p.FreeStone -= free;
            p.Stone -= stone - free;
            return true;
        }

        static KitchenSpaceState Space(Player p, HttpRequest r) { return p.Kitchen.Spaces.FirstOrDefault(s => s.Id.ToString() == (string)r.RouteValues["space"]); }

        static Dictionary<string, object> KitchenLevel(Player p, int offset)
        {
            var levels = Cooking("kitchenLevels").ToList();
            var i = levels.FindLastIndex(l => Convert.ToInt64(l["exp"]) <= p.Kitchen.Exp) + offset;
            return i < levels.Count ? levels[i] : null;
        }

        static List<object> Spaces(Player p)
        {
            return p.Kitchen.Spaces.Select(s => (object)new { id = s.Id, spaceNumber = s.Number, cookingRecipeId = s.RecipeId,
                cookingEndRemainingSeconds = Remaining(s), baseTime = Time(DateTime.Now) }).ToList();
        }

        static object Kitchen(Player p)
        {
            return new { id = p.Kitchen.Id, userId = p.Id, level = Convert.ToInt32(KitchenLevel(p, 0)["level"]), exp = p.Kitchen.Exp,
                currentLevel = KitchenLevel(p, 0), nextLevel = KitchenLevel(p, 1), spaces = Spaces(p), alreadyCooked = p.Kitchen.AlreadyCooked,
                tutorialCookingRecipeId = Convert.ToInt64(Cooking("cookingRecipes").First()["id"]) };
        }

        static List<object> Foods(Player p, IEnumerable<long> ids)
        {
            return ids.Select(id => (object)new { foodId = id, itemCount = p.Foods.GetValueOrDefault(id) }).ToList();
        }
    }
}
