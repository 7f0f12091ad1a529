/*
 * Writes a copy of an account's username and password to BackupAccount.dat under the BackupDb root
 * directory.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
	public class BackupAccountDao : DaoBase<BackupAccount>
	{
		public BackupAccountDao()
			: base("BackupAccount.dat") { }

		override protected string GetRootDirectory()
		{
			return "BackupDb";
		}

		/// <summary>
		/// Left empty, so creating the root directory runs no extra step for this store.
		/// </summary>
		override protected void HandleCreatedRootDirectry()
		{
		}
		public void Backup(Account account)
		{
			// Only the username and password are copied; other Account fields are not stored.
			var backup = new BackupAccount();
			backup.username = account.username;
			backup.password = account.password;

			Save(backup);
		}

	}
}
