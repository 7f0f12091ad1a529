/*
 * Loads the stored mission configuration, or a new default one when none is stored.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
	public class UserMissionConfigDao : DaoBase<UserMissionConfig>
	{
		public UserMissionConfigDao() : base("UserMissionConfig.dat") {}
		
		public UserMissionConfig LoadOrNew()
		{
			return Load().GetOrElse(new UserMissionConfig());
		}
	}
}
