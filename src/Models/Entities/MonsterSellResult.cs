/*
 * Result of selling: the gold gained, the currency item gained and the updated user.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class MonsterSellResult
    {
        public long gotGold;
        public GotCurrencyItem gotCurrencyItem;
        public User user;
    }
}
