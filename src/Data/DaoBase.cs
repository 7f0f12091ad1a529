/*
 * Base for data access objects that keep one value of type T in a file under a root directory.
 * Each value is mirrored in a per-scene memory cache keyed by the file name. `Load` serves from
 * the cache when it can and otherwise reads the file and fills the cache. `Save` writes the file
 * and then the cache, and `Delete` clears both. File work is serialized by a lock object shared by
 * all instances with the same file name.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data
{
	public abstract class DaoBase<T> {
		protected static readonly string RootDirectory = "Db";
		
		protected readonly string filename;

		private readonly string filepath;
		
		/// <summary>
		/// This map is static, which in a generic class means one map per closed type
		/// `DaoBase&lt;T&gt;`. Lock sharing therefore happens among DAOs with the same T and file
		/// name.
		/// </summary>
		private static Dictionary<string, object> lockMap = new Dictionary<string, object> ();
		private static object rootLockObject = new object ();
		
		protected object LockObject {
			get {
				return lockMap [filename];
			}
		}
		
		/// <summary>
		/// Being private, this forces subclasses through the constructor that takes a file name.
		/// </summary>
		private DaoBase() {
		}
		
		public DaoBase (string filename) {
			this.filename = filename;
			// Builds the path from the overridable root, for example "Db/UserMonster.dat". The
			// virtual call runs before any subclass constructor body.
			this.filepath = this.GetRootDirectory () + "/" + this.filename;
			
			// Takes the root lock so two DAOs created together cannot both add the same key. The
			// first one registers the file's lock object and later ones reuse it.
			lock (rootLockObject) {
				if (! lockMap.ContainsKey (filename)) {
					object lockObject = new object ();
					lockMap.Add (filename, lockObject);
				}
			}
		}

		// ==================================== To Override ==================================== //
		protected virtual string GetRootDirectory() {
			return RootDirectory;
		}
		
		public virtual bool Exists() {
			return ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(filepath);
		}
		
		public virtual void Save(T data) {
			// await lock 
			lock (LockObject) { 
				// The root directory is created on the first save that finds it missing, and
				// subclasses are told through the hook.
				if (! ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(GetRootDirectory())) {
					ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.CreateDirectory (GetRootDirectory());
					HandleCreatedRootDirectry();
				}

				ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Save(filepath, data);
				// The cache is updated only after the file write, so an exception from the write
				// leaves the cached value as it was.
				SaveToCache(data);
			}
		}

		protected virtual void HandleCreatedRootDirectry()
		{
		}

		public virtual Option<T> Load() {
			// await lock 
			lock (LockObject) { 
				// On a cache miss, the file is read and a found value is cached so later loads
				// skip the file. Any exception is logged and returned as `None`.
				if (!ExistsInCache ()) {
					try {
						Option<T> entity = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadObject<T>(filepath);
						if(entity.IsDefined()) {
							SaveToCache (entity.GetOrException(null));
						}
						return entity;
					} catch(Exception exception) {
						Debug.LogError ("load exception message: " + exception.Message);
						Debug.LogError ("load exception trace: " + exception.StackTrace);
						return new None<T> ();
					}
				} else {
					return LoadFromCache ();
				}
			}
		}

		/// <summary>
		/// Turns an absent value into an exception: the one passed in, or otherwise an
		/// `InvalidOperationException` that names the file.
		/// </summary>
		public virtual T LoadOrException(Exception exception = null)
		{
			Option<T> option = Load();
			if(!option.IsDefined()) {
				if(exception == null) {
					throw new InvalidOperationException("data not found: " + filename);
				} else {
					throw exception;
				}
			}
			return option.Get();
		}

		public virtual void Delete() {
			lock (LockObject) {
				DeleteFromCache();
				ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Delete (filepath);
			}
		}

		protected virtual bool ExistsInCache() {
			return SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Exists(filename);
		}

		protected virtual void DeleteFromCache() {
			SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Delete(filename);
		}

		protected virtual Option<T> LoadFromCache() {
			return SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<T>(filename);
		}

		protected virtual void SaveToCache(T data) {
			SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save(filename, data);
		}
	}
}
