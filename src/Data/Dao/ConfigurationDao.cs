/*
 * Routes the Configuration record's cache existence checks, deletes, loads and saves through the
 * MemoryStorageManager singleton, keyed by the inherited filename. Because every ConfigurationDao
 * uses the same singleton and the same key, all instances share one in-memory copy.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
	public class ConfigurationDao : DaoBase<Configuration>
	{
		public ConfigurationDao()
			: base("Configuration.dat") { }

		override protected bool ExistsInCache()
		{
			return MemoryStorageManager.Instance.Exists(filename);
		}

		override protected void DeleteFromCache()
		{
			MemoryStorageManager.Instance.Delete(filename);
		}
		
		override protected Option<Configuration> LoadFromCache()
		{
			return MemoryStorageManager.Instance.Load<Configuration>(filename);
		}

		override protected void SaveToCache(Configuration data)
		{
			MemoryStorageManager.Instance.Save<Configuration>(filename, data);
		}
	}

}
