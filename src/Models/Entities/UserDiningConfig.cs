/*
 * One dining setting, tabRarity, starting at 2 until assigned.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserDiningConfig
    {
		public int tabRarity = 2;
    }
}
