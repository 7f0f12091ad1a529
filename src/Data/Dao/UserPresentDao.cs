/*
 * Holds the user's presents as a plain file-backed list, using only the base list operations.
 */
namespace Selririx.Moefan.Data.Dao
{
	using Selririx.Moefan.Models.Entities;

	public class UserPresentDao : DaoListBase<UserPresent>
	{		
		public UserPresentDao() : base("UserPresent.dat")
		{
		}
	}
}
