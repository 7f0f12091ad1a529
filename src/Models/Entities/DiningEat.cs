/*
 * Before and after snapshots of a monster and a food for one eat action, plus an ability space
 * number.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class DiningEat
    {
        public int foodAbilitySpaceNo;
        public UserMonster beforeUserMonster;
        public UserMonster afterUserMonster;
        public UserFood beforeUserFood;
        public UserFood afterUserFood;
    }
}
