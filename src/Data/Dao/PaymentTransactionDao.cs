/*
 * Stores PaymentTransaction records as a list in PaymentTransaction.dat with the base list
 * behaviour.
 */
using Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Data.Dao
{
	
	public class PaymentTransactionDao : DaoListBase<PaymentTransaction>
	{
		public PaymentTransactionDao() : base("PaymentTransaction.dat"){}
	}
}
