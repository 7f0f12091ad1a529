/*
 * Holds area unlock records as a file-backed list and looks them up by area.
 */
namespace Selririx.Moefan.Data.Dao
{
	using System.Collections.Generic;
	using Selririx.Moefan.Models.Entities;
	
	public class UserUnlockAreaDao : DaoListBase<UserUnlockArea>
	{
		public UserUnlockAreaDao() : base("UserUnlockArea.dat")
		{
		}
		
		/// <summary>
		/// Returns every record for the area, or an empty list when there are none.
		/// </summary>
		public List<UserUnlockArea> SelectByAreaId(long areaId)
		{
			return Select(_ => _.areaId == areaId);
		}
	}
}
