/*
 * A food material entry: the food id and a count.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class MaterialFood
    {
        public long id;
        public int count;
    }
}
