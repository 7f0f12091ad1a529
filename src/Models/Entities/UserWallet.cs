/*
 * Holds stone counts; GetTotal sums stone and freeStone, so 100 and 30 give 130.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserWallet
	{
		public long stone;
		
		public long freeStone;
		
		public long usedMoneyInThisMonth;
		
		public UserWallet()
		{
		}
		
		public long GetTotal()
		{
			return this.stone + this.freeStone;
		}
	}
}
