// Rewritten from its callers: inspector-edited key/value tables (TableBase holds the pairs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan
{
	[Serializable]
	public class KeyAndValue<TKey, TValue>
	{
		/// <summary>
		/// [SerializeField] lets Unity store and edit the private key and value, while code can
		/// only read them through the getters.
		/// </summary>
		[SerializeField]
		private TKey key;
		[SerializeField]
		private TValue value;

		public KeyAndValue(TKey key, TValue value)
		{
			this.key = key;
			this.value = value;
		}

		public TKey Key { get { return key; } }

		public TValue Value { get { return value; } }
	}

	public class TableBase<TKey, TValue, TPair> : MonoBehaviour where TPair : KeyAndValue<TKey, TValue>
	{
		[SerializeField]
		private List<TPair> list = new List<TPair>();

		/// <summary>
		/// Returns the serialized list itself, so changes made through it change the table.
		/// </summary>
		public List<TPair> GetList()
		{
			return list;
		}
	}
}
