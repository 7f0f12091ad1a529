/*
 * Loads the stored dining configuration, or a new default one when none is stored.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	public class UserDiningConfigDao : DaoBase<UserDiningConfig>
	{
		public UserDiningConfigDao() : base("UserDiningConfig.dat") {}
		
		public UserDiningConfig LoadOrNew()
		{
			return Load().GetOrElse(new UserDiningConfig());
		}
	}
}
