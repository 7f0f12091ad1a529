/*
 * Stores the user's area keys as a list and finds the entry whose nested area key has the given
 * id.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
	
	public class UserAreaKeyDao : DaoListBase<UserAreaKey>
	{
		public UserAreaKeyDao() : base("UserAreaKey.dat"){}

		public Option<UserAreaKey> SelectByKeyId (long keyId)
		{
			return Find(u => u.areaKey.id == keyId);
		}
	}
}
