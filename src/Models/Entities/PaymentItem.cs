/*
 * A purchasable product: its id, texts, price, coin amount and a valuable flag.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class PaymentItem
	{
		public string productId;
		public string name;
		public string description;
		public int price;
		public int coin;
		public bool valuable;
	}
}
