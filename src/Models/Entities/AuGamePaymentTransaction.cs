/*
 * Holds only the commodity identifier of a payment transaction.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AuGamePaymentTransaction
    {
        public string commodityId;
    }
}
