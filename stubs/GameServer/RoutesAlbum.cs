// Stand-in for the game server's story-album routes (not rebuilt): the albums and their chapters of episodes, an
// advertisement story, and a date replay for a monster whose race reached the love level.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    static partial class Routes
    {
        static void MapAlbum(WebApplication app)
        {
            Api(app, "GET", "users/@me/scenario_albums/", true, (p, f, r) => Pack(r, new { entry = Master.Items("scenarioAlbums")
                .Select(a => new { id = a["id"], title = a["title"], displayOrder = a["displayOrder"] }).ToList() }));
            Api(app, "GET", "users/@me/scenario_albums/{id}/", true, (p, f, r) =>
            {
                var album = Master.Find("scenarioAlbums", long.Parse((string)r.RouteValues["id"]));
                return album == null ? Bad("not_found") : Pack(r, new { entry = new { chapters = ((List<object>)album["chapters"]).Cast<Dictionary<string, object>>()
                    .Select(c => new { id = c["id"], scenarioAlbumId = album["id"], title = c["title"], displayOrder = c["displayOrder"],
                        episodes = ((List<object>)c["episodes"]).Cast<Dictionary<string, object>>().Select(e => new { id = e["id"], scenarioAlbumChapterId = c["id"],
                            title = e["title"], displayOrder = e["displayOrder"], kind = e["kind"], resourceId = e["resourceId"],
                            resourcePlayPosition = e["resourcePlayPosition"], backgroundImageId = e["backgroundImageId"] }).ToList() }).ToList() } });
            });
            Api(app, "GET", "users/@me/advertisements/scenario/{id}", true, (p, f, r) =>
            {
                var ad = Master.Find("advertisements", long.Parse((string)r.RouteValues["id"]));
                return ad == null ? Bad("not_found") : Pack(r, new { entry = new { id = ad["id"], options = ad["options"], scenarioScript = JsonSerializer.Serialize(ad["scenario"]) } });
            });
            Api(app, "GET", "users/@me/date/album/{monsterId}/{level}", true, (p, f, r) =>
            {
                var monster = Master.Find("monsters", long.Parse((string)r.RouteValues["monsterId"]));
                var level = long.Parse((string)r.RouteValues["level"]);
                // a date of scenario level n is seen once a monster of the race passed love level n
                if (monster == null || !p.Monsters.Any(m => Equals(Master.Find("monsters", m.MonsterId)["race"], monster["race"]) && m.LoveLevel > level))
                    return Bad("not_found");
                var spot = Master.Items("dateSpots").Where(s => Convert.ToInt64(s["level"]) <= level).DefaultIfEmpty(Master.Items("dateSpots").First()).Last();
                return Pack(r, new { entry = new { playScenarioLevel = level, monster, dateSpot = spot } });
            });
        }
    }
}
