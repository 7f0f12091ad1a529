/*
 * A product id with its price and currency code.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class PaymentInfo
	{
		public string productId;
		public string currencyCode;
		public double price;
	}
}
