/*
 * Holds per-scene key-value data in a Hashtable created in Awake. Writes, deletes, Clear and
 * PopLoad take a lock on the table itself.
 */
using Selririx.Framework;
using UnityEngine;
using System.Collections;
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// スレッドを利用しているので、メインスレッド以外からはシーンの切り替わっているタイミングでは API は呼ばないで下さい。
    /// </summary>
    public class SceneMemoryStorageManager : SceneSelririxMonoBehaviour<SceneMemoryStorageManager>
    {
        private Hashtable hash;

        private void Awake()
        {
            this.hash = new Hashtable();
        }

        public void Save<T>(string key, T value)
        {
            lock (this.hash)
            {
                this.hash[key] = value;
            }
        }

        public Option<T> Load<T>(string key)
        {
            // Hashtable returns null for a missing key, so a missing key and a stored null both
            // give None. A value of another type makes the cast throw InvalidCastException.
            object obj = this.hash[key];
            if (obj == null)
            {
                return new None<T>();
            }
            else
            {
                return new Some<T>((T)obj);
            }
        }

        /// <summary>
        /// Reads and removes under one lock, so no other writer can change the key between the two
        /// steps. The nested lock taken in Delete is allowed because C# locks are reentrant.
        /// </summary>
        public Option<T> PopLoad<T>(string key)
        {
            Option<T> result;
            lock (this.hash)
            {
                result = this.Load<T>(key);
                this.Delete(key);
            }
            return result;
        }

        public void Delete(string key)
        {
            lock (this.hash)
            {
                this.hash.Remove(key);
            }
        }

        public bool Exists(string key)
        {
            // Returns true for a key stored with a null value, even though Load returns None for
            // it.
            return this.hash.Contains(key);
        }

        public void Clear()
        {
            lock (this.hash)
            {
                this.hash.Clear();
            }
        }
    }
}
