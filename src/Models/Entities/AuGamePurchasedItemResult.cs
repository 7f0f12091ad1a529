/*
 * Per-item purchase outcome: success flag, payment info number and failure reason.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AuGamePurchasedItemResult
    {
        public bool result;
        public string payInfoNo;
        public string failedReason;
    }
}
