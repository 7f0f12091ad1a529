/*
 * Stone spent and user snapshots before and after extending stock.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class ExtendMaxMonsterStockResult
    {
        public long reduceStone;

        public User beforeUser;

        public User afterUser;
    }
}
