// Stand-in for the game server's friend routes (not rebuilt): friends, recommended players, search by alias ID and the
// answers to petitions (approve, refuse, refuse several, cancel); two players of master.json's "friendUsers" live in
// the state to befriend, the last of them petitions each new account. (Sending a petition: RoutesBattle.cs.)
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    static partial class Routes
    {
        static readonly List<Player> FriendUsers = new List<Player>();

        static void MapFriend(WebApplication app)
        {
            foreach (var u in FriendUsers.Count == 0 ? Master.Items("friendUsers") : Enumerable.Empty<Dictionary<string, object>>())
            {
                var n = new Player { Id = GameServerState.NextId(), Username = NewToken(), Password = NewToken(), Nickname = (string)u["nickname"], Exp = Convert.ToInt64(u["exp"]) };
                n.AliasId = (100000000 + n.Id).ToString();
                n.LeaderUserMonsterId = n.AddMonster(Convert.ToInt64(u["monster"])).Id;
                GameServerState.Players[n.Id] = n;
                FriendUsers.Add(n);
            }
            Api(app, "GET", "users/@me/friends/", true, (p, f, r) => Json(r, new { entry = FriendshipsOf(p).Select(x => UserFriend(p, x)).ToList() }));
            Api(app, "GET", "users/@me/friends/recommend/", true, (p, f, r) => Json(r, new { entry = GameServerState.Players.Values
                .Where(x => x.Id != p.Id && FriendOf(p, x.Id) == null && !GameServerState.Petitions.Any(y => y.FromId == p.Id && y.ToId == x.Id || y.FromId == x.Id && y.ToId == p.Id))
                .OrderByDescending(x => x.LastAccess).Take(10).Select(SimpleUser).ToList() }));
            Api(app, "GET", "users/alias/{aliasId}", true, (p, f, r) =>
            {
                var u = GameServerState.Players.Values.FirstOrDefault(x => x.AliasId == (string)r.RouteValues["aliasId"]);
                return u == null ? Bad("user_not_found") : Json(r, new { entry = SimpleUser(u) });
            });
            Api(app, "POST", "users/@me/friends/{userId:long}/remove", true, (p, f, r) =>
            {
                var x = FriendOf(p, UserId(r));
                if (x == null)
                    return Bad("friend_not_found");
                GameServerState.Friendships.Remove(x);
                return Json(r, new { entry = UserFriend(p, x) });
            });
            Api(app, "POST", "users/@me/petitions/{userId:long}/approve", true, (p, f, r) =>
            {
                var x = Received(p, UserId(r));
                if (x == null)
                    return Bad("petition_not_found");
                var from = GameServerState.Players[x.FromId];
                var error = FriendOf(p, from.Id) != null ? "already_friend" : Full(p) ? "exceed_limit_for_own" : Full(from) ? "exceed_limit_for_other" : null;
                if (error != null)
                    return Bad(error);
                GameServerState.Petitions.RemoveAll(y => y.FromId == p.Id && y.ToId == from.Id || y == x);
                var friendship = new Friendship { Id = GameServerState.NextId(), AId = p.Id, BId = from.Id, Time = DateTime.Now };
                GameServerState.Friendships.Add(friendship);
                return Json(r, new { entry = new { friend = UserFriend(p, friendship), approvedPetition = PetitionOf(x, from) } });
            });
            Api(app, "POST", "users/@me/petitions/{userId:long}/refuse", true, (p, f, r) =>
            {
                var x = Received(p, UserId(r));
                if (x == null)
                    return Bad("petition_not_found");
                GameServerState.Petitions.Remove(x);
                return Json(r, new { entry = PetitionOf(x, GameServerState.Players[x.FromId]) });
            });
            Api(app, "POST", "users/@me/petitions/refuses", true, (p, f, r) =>
            {
                var details = f.Keys.Where(k => k.StartsWith("users[")).Select(k => long.Parse(f[k])).Select(id =>
                {
                    var x = Received(p, id);
                    GameServerState.Petitions.Remove(x);
                    return new { targetUserId = id, isSucceeded = x != null, userFriendPetition = x == null ? null : PetitionOf(x, GameServerState.Players[x.FromId]),
                        failedReason = x == null ? "petition_not_found" : null };
                }).ToList();
                return Json(r, new { entry = new { user = User(p), resultDetails = details,
                    afterUserFriendPetitions = GameServerState.Petitions.Where(x => x.ToId == p.Id).Select(x => PetitionOf(x, GameServerState.Players[x.FromId])).ToList() } });
            });
            Api(app, "POST", "users/@me/petitions/{userId:long}/cancel", true, (p, f, r) =>
            {
                var id = UserId(r);
                var x = GameServerState.Petitions.FirstOrDefault(y => y.FromId == p.Id && y.ToId == id);
                if (x == null)
                    return Bad("petition_not_found");
                GameServerState.Petitions.Remove(x);
                return Json(r, new { entry = PetitionOf(x, GameServerState.Players[id]) });
            });
        }

        /// <summary>A new account gets a petition from the last of the players to befriend.</summary>
        static void PetitionFromFriendUser(Player p)
        {
            if (FriendUsers.Count > 0)
                GameServerState.Petitions.Add(new Petition { Id = GameServerState.NextId(), FromId = FriendUsers.Last().Id, ToId = p.Id, Time = DateTime.Now });
        }

        static long UserId(HttpRequest r) { return long.Parse((string)r.RouteValues["userId"]); }

        static IEnumerable<Friendship> FriendshipsOf(Player p) { return GameServerState.Friendships.Where(x => x.AId == p.Id || x.BId == p.Id); }

        static Friendship FriendOf(Player p, long id) { return FriendshipsOf(p).FirstOrDefault(x => x.AId == id || x.BId == id); }

        static bool Full(Player p) { return FriendshipsOf(p).Count() >= Convert.ToInt64(Level(p, 0)["maxFriendCount"]); }

        static Petition Received(Player p, long fromId) { return GameServerState.Petitions.FirstOrDefault(x => x.FromId == fromId && x.ToId == p.Id); }

        static object UserFriend(Player p, Friendship x)
        {
            return new { id = x.Id, formedTime = Time(x.Time), user = SimpleUser(GameServerState.Players[x.AId == p.Id ? x.BId : x.AId]) };
        }

        static object PetitionOf(Petition x, Player other) { return new { id = x.Id, petitionedTime = Time(x.Time), user = SimpleUser(other) }; }
    }
}
