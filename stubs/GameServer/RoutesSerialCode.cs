// Stand-in for the game server's serial code routes (not rebuilt): master.json's campaigns, each with one valid code
// an account registers once, and a friend's invitation ID entered once; each reward goes to the present box.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    static partial class Routes
    {
        static void MapSerialCode(WebApplication app)
        {
            Api(app, "GET", "serial_code_campaigns/", true, (p, f, r) => Json(r, new { entry = Master.Items("serialCodeCampaigns").Where(OpenCampaign)
                .Select(x => new { id = x["id"], title = x["title"], openTime = x["openTime"], closeTime = x["closeTime"] }).ToList() }));
            Api(app, "POST", "serial_code_campaigns/{id:long}/", true, (p, f, r) =>
            {
                var campaign = Master.Find("serialCodeCampaigns", long.Parse((string)r.RouteValues["id"]));
                if (campaign == null || !OpenCampaign(campaign) || (string)campaign["code"] != f["code"])
                    return Bad("invalid_code");
                if (!p.SerialCodeCampaigns.Add(Convert.ToInt64(campaign["id"])))
                    return Bad("registered");
                return Json(r, new { entry = new { userPresent = PresentEntry(GiveReward(p, (Dictionary<string, object>)campaign["reward"])) } });
            });
            Api(app, "POST", "invitations/", true, (p, f, r) =>
            {
                if (!GameServerState.Players.Values.Any(x => x.Id != p.Id && x.AliasId == f["aliasId"]))
                    return Bad("invalid_alias_id");
                if (p.InvitationRegistered)
                    return Bad("registered");
                p.InvitationRegistered = true;
                return Json(r, new { entry = new { userPresent = PresentEntry(GiveReward(p, (Dictionary<string, object>)Master.Data["invitationReward"])) } });
            });
        }

        static bool OpenCampaign(Dictionary<string, object> x)
        {
            var now = Time(DateTime.Now);
            return string.CompareOrdinal((string)x["openTime"], now) <= 0 && string.CompareOrdinal(now, (string)x["closeTime"]) < 0;
        }

        static PlayerPresent GiveReward(Player p, Dictionary<string, object> reward)
        {
            return GiveToPresentBox(p, (string)reward["itemKind"], Convert.ToInt64(reward["itemId"]), Convert.ToInt64(reward["itemCount"]), (string)reward["name"], (string)reward["description"]);
        }
    }
}
