/*
 * Date spot record with name, level and the area it belongs to.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class DateSpot
    {
        public long id;
        public string name;
        public int level;
        public Area area;
    }
}
