// Stand-in for the game server's routes (not rebuilt): each answers a request class of src/Data/Api (method, path,
// form fields, Bearer auth) in the encoding its parser reads (JsonParser: JSON, MessagePackParser: MessagePack,
// BytesParser: raw bytes) and the shape its entity reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace GameServer
{
    static partial class Routes
    {
        delegate IResult Handler(Player p, IFormCollection f, HttpRequest r);

        static readonly object[] None = new object[0];
        static readonly byte[] Font = Encoding.ASCII.GetBytes("default font (server stand-in)");

        public static void Map(WebApplication app)
        {
            // Auth host
            Api(app, "POST", "token/", false, (p, f, r) => Token(f));
            // Api host: Title and the login batch (DatabaseDownloadService)
            Api(app, "POST", "users/", false, (p, f, r) => CreateUser(f["nickname"].ToString(), r));
            Api(app, "GET", "users/@me", true, (p, f, r) => Json(r, new { entry = User(p) }));
            Api(app, "GET", "v1.4.0/configurations/", true, (p, f, r) => Pack(r, new { entry = Configuration(p, r) }));
            Api(app, "GET", "v1.3.0/users/@me/quests/", true, (p, f, r) => Pack(r, new { entry = new {
                areas = Master.List("areas"), quests = Master.Items("quests").Select(q => QuestOf(p, q)).ToList(), questContinueLocks = None,
                clearedQuests = p.ClearedQuests.Select(q => new { id = q.Key, completedCount = q.Value }).ToList(),
                userAreaKeys = AreaKeysOf(p), userUnlockAreas = UnlocksOf(p), categoryMessages = Master.List("categoryMessages") } }));
            Api(app, "GET", "v1.3.0/users/@me/albums/", true, (p, f, r) => Pack(r, new { entry = Album(p) }));
            Api(app, "GET", "v1.3.0/monsters/recipes/", true, (p, f, r) => Pack(r, new { entry = Master.List("monsterRecipes") }));
            Api(app, "GET", "v1.3.0/users/@me/monsters/", true, (p, f, r) => Pack(r, new { entry = p.Monsters.Select(m => UserMonster(p, m)).ToList() }));
            Api(app, "GET", "v3.0.0/monsters/parameters/", true, (p, f, r) => Pack(r, new { entry = Master.List("monsterParameters") }));
            Api(app, "GET", "v2.0.0/banners/", true, (p, f, r) => Pack(r, new { entry = Master.List("banners") }));
            Api(app, "GET", "banners/{id}", true, (p, f, r) => Bytes(Master.Find("banners", long.Parse((string)r.RouteValues["id"])) != null ? Master.Png : null));
            // "…/petitions/?type=Received" is a path the client's UriBuilder escapes to "…/petitions/%3Ftype=Received"
            Api(app, "GET", "v1.3.0/users/@me/petitions/{**rest}", true, (p, f, r) => Pack(r, new { entry = Petitions(p, r) }));
            Api(app, "GET", "users/@me/currency_items", true, (p, f, r) => Json(r, new {
                currentSellCurrencyItemId = Master.Long("currentSellCurrencyItemId"),
                entry = Master.Items("currencyItems").Select(i => new { id = i["id"], name = i["name"], description = i["description"],
                    itemCount = p.CurrencyItems.GetValueOrDefault(Convert.ToInt64(i["id"])) }).ToList() }));
            Api(app, "GET", "cooking_masters/", true, (p, f, r) => Pack(r, new { entry = Master.Data["cooking"] }));
            Api(app, "POST", "users/@me/missions/first_progression", true, (p, f, r) => Pack(r, new { latestVersion = Master.Long("missionVersion") }));
            Api(app, "GET", "resources/fonts/default", false, (p, f, r) => Bytes(Font));
            Api(app, "GET", "title_replace/", false, (p, f, r) => Master.Data["titleReplace"] == null ? Reply.Json(new { error = "not_found" }, 404) : Json(r, new { entry = Master.Data["titleReplace"] }));
            // resource plans: what is newer than the resource version in the client's User-Agent
            Api(app, "GET", "resources/", true, (p, f, r) => Plan(r, (x, have) => Convert.ToInt64(x["version"]) > have));
            Api(app, "GET", "resources/tutorial/before", true, (p, f, r) => Plan(r, (x, have) => (string)x["tutorial"] == "before"));
            Api(app, "GET", "resources/tutorial/after", true, (p, f, r) => Plan(r, (x, have) => (string)x["tutorial"] != "before" && Convert.ToInt64(x["version"]) > have));
            Api(app, "GET", "resources/{version}/{kind}/{file}", false, (p, f, r) => Bytes(Master.Zips.GetValueOrDefault(r.RouteValues["kind"] + "/" + r.RouteValues["file"])));
            // an interrupted quest (QuestTransactionService.CheckUncommitTransaction)
            Api(app, "GET", "v1.4.0/users/@me/quests/transaction", true, (p, f, r) => p.QuestTransaction == null ? Bad("not_found") : Pack(r, new { entry = Transaction(p) }));
            Api(app, "POST", "users/@me/quests/transaction/abandon", true, (p, f, r) =>
            {
                if (p.QuestTransaction == null || p.QuestTransaction.Id.ToString() != f["transactionId"])
                    return Bad("not_found");
                p.QuestTransaction = null;
                return Json(r, new { });
            });
            // each screen's routes: a static MapXxx(WebApplication) of this partial class in its own file (RoutesXxx.cs)
            foreach (var m in typeof(Routes).GetMethods(BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.Name.StartsWith("Map") && m.Name != "Map"))
                m.Invoke(null, new object[] { app });
        }

        /// <summary>Maps a route: reads the form fields, checks the Bearer token if auth, and runs h under the state's lock.</summary>
        static void Api(WebApplication app, string method, string pattern, bool auth, Handler h)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpContext c) =>
            {
                var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
                lock (GameServerState.Lock)
                {
                    Player p = null;
                    if (auth)
                    {
                        var header = c.Request.Headers.Authorization.ToString();
                        var token = header.StartsWith("Bearer ") ? header.Substring(7) : "";
                        (long player, DateTime expiry) t;
                        var error = !GameServerState.AccessTokens.TryGetValue(token, out t) ? "invalid_token" : t.expiry < DateTime.UtcNow ? "expired_token" : null;
                        if (error != null)
                        {
                            c.Response.Headers.WWWAuthenticate = "Bearer error=\"" + error + "\"";
                            return Results.StatusCode(401);
                        }
                        p = GameServerState.Players[t.player];
                        p.LastAccess = DateTime.Now;
                        Recover(p);
                    }
                    return h(p, f, c.Request);
                }
            });
        }

        // the client counts 200 as success for GET, 201 for POST/PUT (token/ excepted)
        static int Ok(HttpRequest r) { return HttpMethods.IsGet(r.Method) ? 200 : 201; }

        static IResult Pack(HttpRequest r, object o) { return Reply.MessagePack(o, Ok(r)); }

        static IResult Json(HttpRequest r, object o) { return Reply.Json(o, Ok(r)); }

        static IResult Bad(string error, string title = null, string description = null)
        {
            return Reply.Json(new { error, error_title = title, error_description = description }, 400);
        }

        static IResult Bytes(byte[] b) { return b == null ? Reply.Json(new { error = "not_found" }, 404) : new Reply(b, "application/octet-stream", 200); }

        static string Time(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss"); }

        static string NewToken() { return RandomNumberGenerator.GetHexString(32, true); }

        static IResult Token(IFormCollection f)
        {
            Player who = null;
            string refresh = f["refresh_token"];
            long id;
            if (f["grant_type"] == "password")
            {
                who = GameServerState.Players.Values.FirstOrDefault(x => x.Username == f["username"] && x.Password == f["password"]);
                refresh = NewToken();
            }
            else if (f["grant_type"] == "refresh_token" && refresh != null && GameServerState.RefreshTokens.TryGetValue(refresh, out id))
                who = GameServerState.Players[id];
            if (who == null)
                return Bad("invalid_grant");
            var access = NewToken();
            GameServerState.AccessTokens[access] = (who.Id, DateTime.UtcNow + GameServerState.AccessTokenLifetime);
            GameServerState.RefreshTokens[refresh] = who.Id;
            var expires = ((long)GameServerState.AccessTokenLifetime.TotalSeconds).ToString();
            return Reply.Json(new { token_type = "Bearer", access_token = access, refresh_token = refresh, expires_in = expires }, 200);
        }

        static IResult CreateUser(string nickname, HttpRequest r)
        {
            if (nickname == "")
                return Bad("invalid_nickname");
            if (Master.List("ngWords").Any(w => nickname.Contains((string)w)))
                return Bad("ng_word");
            var n = (Dictionary<string, object>)Master.Data["newUser"];
            Func<string, long> v = k => Convert.ToInt64(n[k]);
            var p = new Player { Id = GameServerState.NextId(), Username = NewToken(), Password = NewToken(), Nickname = nickname,
                Gold = v("gold"), GachaPoint = v("gachaPoint"), QuestPoint = (int)v("questPoint"), DatePoint = (int)v("datePoint"),
                MaxMonsterStockCount = (int)v("maxMonsterStockCount"), Stone = v("stone"), FreeStone = v("freeStone") };
            p.AliasId = (100000000 + p.Id).ToString();
            foreach (var id in (List<object>)n["monsters"])
                p.AddMonster(Convert.ToInt64(id));
            p.LeaderUserMonsterId = p.Monsters[0].Id;
            foreach (var kv in (Dictionary<string, object>)n["currencyItems"])
                p.CurrencyItems[long.Parse(kv.Key)] = Convert.ToInt64(kv.Value);
            GameServerState.Players[p.Id] = p;
            PetitionFromFriendUser(p);
            return Json(r, new { entry = new { id = p.Id, username = p.Username, password = p.Password } });
        }

        static Dictionary<string, object> Level(Player p, int offset)
        {
            var levels = Master.Items("userLevels").ToList();
            var i = levels.FindLastIndex(l => Convert.ToInt64(l["exp"]) <= p.Exp) + offset;
            return i < levels.Count ? levels[i] : null;
        }

        static object User(Player p)
        {
            return new { id = p.Id, aliasId = p.AliasId, nickname = p.Nickname, currentLevel = Level(p, 0), nextLevel = Level(p, 1),
                exp = p.Exp, gold = p.Gold, gachaPoint = p.GachaPoint, questPoint = p.QuestPoint, datePoint = p.DatePoint,
                maxMonsterStockCount = p.MaxMonsterStockCount, wallet = new { stone = p.Stone, freeStone = p.FreeStone, usedMoneyInThisMonth = 0L },
                leaderUserMonsterId = p.LeaderUserMonsterId, questPointRecoverySeconds = UntilFull(p.QuestPoint, MaxQuestPoint(p), "oneQuestPointRecoverySeconds", p.QuestPointTime),
                datePointRecoverySeconds = UntilFull(p.DatePoint, (int)Master.Long("maxDatePoint"), "oneDatePointRecoverySeconds", p.DatePointTime),
                oneQuestPointRecoverySeconds = Master.Long("oneQuestPointRecoverySeconds"), oneDatePointRecoverySeconds = Master.Long("oneDatePointRecoverySeconds"),
                tutorialStatus = p.TutorialStatus, currentCastleCompletedRank = CastleRank(p) };
        }

        static int MaxQuestPoint(Player p) { return Convert.ToInt32(Level(p, 0)["maxQuestPoint"]); }

        /// <summary>Points come back one per oneQuestPointRecoverySeconds / oneDatePointRecoverySeconds (master.json) up to the
        /// level's maxQuestPoint / maxDatePoint; at the maximum the count waits, and starts again from the next point spent.</summary>
        static void Recover(Player p)
        {
            p.QuestPoint = Recover(p.QuestPoint, MaxQuestPoint(p), "oneQuestPointRecoverySeconds", ref p.QuestPointTime);
            p.DatePoint = Recover(p.DatePoint, (int)Master.Long("maxDatePoint"), "oneDatePointRecoverySeconds", ref p.DatePointTime);
        }

        static int Recover(int points, int max, string one, ref DateTime since)
        {
            var now = GameServerState.Now;
            var got = points >= max ? 0 : (int)Math.Min(max - points, (now - since).Ticks / TimeSpan.FromSeconds(Master.Long(one)).Ticks);
            since = points + got >= max ? now : since.AddSeconds(got * Master.Long(one));
            return points + got;
        }

        /// <summary>The seconds until the points are full again, which the client counts down.</summary>
        static long UntilFull(int points, int max, string one, DateTime since)
        {
            return points >= max ? 0 : (max - points) * Master.Long(one) - (long)(GameServerState.Now - since).TotalSeconds;
        }

        static object SimpleUser(Player p)
        {
            return new { id = p.Id, aliasId = p.AliasId, nickname = p.Nickname, level = Level(p, 0)["level"], lastAccessedTime = Time(p.LastAccess),
                leaderUserMonster = UserMonster(p, p.Monsters.First(m => m.Id == p.LeaderUserMonsterId)), currentCastleCompletedRank = CastleRank(p) };
        }

        static Dictionary<string, object> LoveLevel(int level) { return Master.Items("loveLevels").FirstOrDefault(l => Convert.ToInt64(l["level"]) == level); }

        static object UserMonster(Player p, PlayerMonster m)
        {
            return new { id = m.Id, userId = p.Id, level = m.Level, exp = m.Exp, loveExp = m.LoveExp,
                currentLoveLevel = LoveLevel(m.LoveLevel), nextLoveLevel = LoveLevel(m.LoveLevel + 1),
                skill1Level = m.SkillLevels[0], skill2Level = m.SkillLevels[1], skill3Level = m.SkillLevels[2],
                foodAbilityIds = m.FoodAbilityIds, stockCount = 1L, protection = m.Protection, gotTime = Time(m.GotTime),
                monster = Master.Find("monsters", m.MonsterId) };
        }

        static object Album(Player p)
        {
            var myWife = Master.Items("loveLevels").Max(l => Convert.ToInt32(l["level"]));
            var races = p.Monsters.GroupBy(m => (string)Master.Find("monsters", m.MonsterId)["race"])
                .Select(g => new { race = g.Key, maxLoveLevel = g.Max(m => m.LoveLevel) }).ToList();
            return new { albumInfo = new { myWifeRaceCount = (long)races.Count(x => x.maxLoveLevel >= myWife) }, raceCollections = races,
                albumMonsters = Master.Items("monsters").Where(m => (string)m["category"] != "Enemy")
                    .Select(m => new { isOwned = p.Album.Contains(Convert.ToInt64(m["id"])), monster = m }).ToList() };
        }

        static object Petitions(Player p, HttpRequest r)
        {
            var type = r.Query.ContainsKey("type") ? r.Query["type"] : QueryHelpers.ParseQuery((string)r.RouteValues["rest"] ?? "").GetValueOrDefault("type");
            var sent = type == "Sent";
            return GameServerState.Petitions.Where(x => (sent ? x.FromId : x.ToId) == p.Id)
                .Select(x => new { id = x.Id, petitionedTime = Time(x.Time), user = SimpleUser(GameServerState.Players[sent ? x.ToId : x.FromId]) }).ToList();
        }

        static IResult Plan(HttpRequest r, Func<Dictionary<string, object>, long, bool> pick)
        {
            var ua = Regex.Match(r.Headers.UserAgent.ToString(), @"^MonsterMusume/[^/]*/(\d+)");
            var have = ua.Success ? long.Parse(ua.Groups[1].Value) : 0;
            var all = Master.Items("resources").ToList();
            return Json(r, new { latestVersion = all.Select(x => Convert.ToInt64(x["version"])).DefaultIfEmpty(0).Max(), hostUrl = (string)null,
                entry = all.Where(x => pick(x, have)).Select(x => new { kind = x["kind"], file = x["file"], hash = Master.Md5(Master.Zips[x["kind"] + "/" + x["file"]]) }).ToList() });
        }

        /// <summary>The quest with the player's missions: "クエストをN回クリア" is completed once the quest is cleared N times (the count
        /// QuestPreparation and QuestTop show beside it from clearedQuests); any other as master.json sets it.</summary>
        static Dictionary<string, object> QuestOf(Player p, Dictionary<string, object> quest)
        {
            var cleared = p.ClearedQuests.GetValueOrDefault(Convert.ToInt64(quest["id"]));
            return new Dictionary<string, object>(quest) { ["missions"] = Missions(quest).Select(m =>
            {
                var n = Regex.Match((string)m["name"], "クエストを(\\d+)回クリア");
                return (object)new Dictionary<string, object>(m) { ["isCompleted"] = n.Success ? cleared >= long.Parse(n.Groups[1].Value) : m["isCompleted"] };
            }).ToList() };
        }

        static List<Dictionary<string, object>> Missions(Dictionary<string, object> quest) { return ((List<object>)quest["missions"]).Cast<Dictionary<string, object>>().ToList(); }

        static object Transaction(Player p)
        {
            var t = p.QuestTransaction;
            var quest = Master.Find("quests", t.QuestId);
            return new { id = t.Id, expiryTime = Time(t.ExpiryTime), user = User(p),
                monsters = p.Monsters.Where(m => t.UserMonsterIds.Contains(m.Id)).Select(m => UserMonster(p, m)).Concat(HelperMonster(t)).ToList(),
                quest, area = Master.Find("areas", Convert.ToInt64(quest["areaId"])) };
        }
    }
}
