/*
 * Binds a list of Account records to the OldAccount.dat store through the list base class.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;


namespace Selririx.Moefan.Data.Dao
{
	public class OldAccountDao : DaoListBase<Account>
	{
		public OldAccountDao()
			: base("OldAccount.dat") { }

		public void SaveByLoginInfo(long id, string username, string password, string connectType, string name)
		{
		}
	}
}
