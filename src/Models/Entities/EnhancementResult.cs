/*
 * Enhancement outcome: exp gained, fever flag, user, and monster before and after.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class EnhancementResult
    {
        public long gotExp;
        public bool isFever;
        public User user;
        public UserMonster before;
        public UserMonster after;
    }
}
