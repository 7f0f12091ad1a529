/*
 * Monster before and after evolution, with the user and a first-time flag.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class EvolutionResult
    {
        public User user;
        public UserMonster before;
        public UserMonster after;
        public bool isFirst;
    }
}
