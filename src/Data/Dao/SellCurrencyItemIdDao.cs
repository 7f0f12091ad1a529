/*
 * Persists one SellCurrencyItemId record in SellCurrencyItemId.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	
	public class SellCurrencyItemIdDao : DaoBase<SellCurrencyItemId>
	{
		public SellCurrencyItemIdDao() : base("SellCurrencyItemId.dat"){}
	}
}
