/*
 * Quest point and friend limits plus the exp threshold for one user level.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserLevel
    {
        public int level;
        public int maxQuestPoint;
        public int maxFriendCount;
        public long exp;
    }
}
