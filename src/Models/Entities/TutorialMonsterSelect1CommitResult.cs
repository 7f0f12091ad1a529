/*
 * Commit result of the first monster selection: updated user and obtained monster.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class TutorialMonsterSelect1CommitResult
    {
        public User user;
        public GotUserMonster gotUserMonster;
    }
}
