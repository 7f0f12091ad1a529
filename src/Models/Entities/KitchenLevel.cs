/*
 * Pairs a kitchen level number with its experience value.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class KitchenLevel
    {
        public int level;
        public long exp;
    }
}
