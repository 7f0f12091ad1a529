/*
 * Persists the single UserKitchen record in UserKitchen.dat.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	public class UserKitchenDao : DaoBase<UserKitchen>
	{
		public UserKitchenDao() : base("UserKitchen.dat") {}
	}
}
