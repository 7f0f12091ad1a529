/*
 * Persists the single User record in User.dat.
 */
using Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Data.Dao
{
	
	public class UserDao : DaoBase<User>
	{
		public UserDao() : base("User.dat"){}
	}
}
