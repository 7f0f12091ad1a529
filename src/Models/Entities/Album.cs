/*
 * Groups album data: summary info, per-race collection entries and album monsters, all as public
 * fields.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class Album
    {
        public AlbumInfo albumInfo;
        public List<UserRaceCollection> raceCollections;
        public List<AlbumMonster> albumMonsters;

        public Album()
        {
        }
    }
}
