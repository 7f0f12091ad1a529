/*
 * Payload carrying the current sell currency item id.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class SellCurrencyItemId
    {
        public long currentSellCurrencyItemId;
    }
}
