/*
 * One ranking entry; GetNickname passes the stored nickname through User.TrimForNickname.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class CastleQuestRankingUser : BaseEntity
    {
        public long id;
        public string nickname;
        public int level;
        public string firstCompletedTime;
        public UserMonster leaderUserMonster;

        public string GetNickname()
        {
            return User.TrimForNickname(this.nickname);
        }
    }
}
