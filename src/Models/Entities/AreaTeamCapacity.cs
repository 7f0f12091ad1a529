/*
 * Pairs a level with a capacity, searched by Area.GetCapacity.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AreaTeamCapacity :BaseEntity
    {
        public int level;
        public int capacity;
    }
}
