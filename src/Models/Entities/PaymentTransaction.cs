/*
 * Data for a store purchase transaction, including identifiers, state, price and the receipt as a
 * Base64 string.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class PaymentTransaction
	{
		public string productIdentifier;
		public string transactionIdentifier;
		public string base64EncodedTransactionReceipt;
		public int quantity;
		public int downloads;
		public string transactionState;
		public string currencyCode;
		public double price;
	}
}
