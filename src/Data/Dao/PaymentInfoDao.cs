/*
 * Stores PaymentInfo records as a list in PaymentInfo.dat with the base list behaviour.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	
	public class PaymentInfoDao : DaoListBase<PaymentInfo>
	{
		public PaymentInfoDao() : base("PaymentInfo.dat"){}
	}
}
