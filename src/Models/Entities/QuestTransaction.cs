/*
 * Quest transaction record holding its id, a raw expiry time string, and the user, monsters, quest
 * and area.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class QuestTransaction : BaseEntity
    {
		public long id = 0;
		public string expiryTime = null;
        public User user = null;
        public List<UserMonster> monsters = null;
        public Quest quest = null;
        public Area area = null;
    }
}
