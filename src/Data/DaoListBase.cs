/*
 * Specializes `DaoBase` for values stored as a `List<T>`. A missing file acts as an empty list.
 * Every change loads the full list, modifies it and saves it back whole, and queries scan the
 * loaded list in stored order.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Data
{
	public class DaoListBase<T> : DaoBase<List<T>>
	{
		public DaoListBase (String filename) : base(filename)
		{
		}

		private List<T> GetData()
		{
			// A fresh empty list stands in when nothing has been stored, so callers never receive
			// `None`.
			return Load().GetOrElse(new List<T>());
		}

		public void Add(T value)
		{
			List<T> array = GetData();
			array.Add(value);
			
			Save(array);
		}
		
		/// <summary>
		/// An empty batch returns before any load or save.
		/// </summary>
		public void Add(List<T> values)
		{
			if(values.IsEmpty()) {
				return;
			}

			List<T> array = Load().GetOrElse(new List<T>());
			array.AddRange(values);
			
			Save(array);
		}
		
		/// <summary>
		/// Returns the first match in list order, or `None` when nothing matches.
		/// </summary>
		public Option<T> Find(Func<T, bool> filter)
		{
			foreach (T value in GetData()) {
				if (filter(value)) {
					return new Some<T>(value);
				}
			}
			return new None<T>();
		}
		
		public long Count(Func<T, bool> filter)
		{
			int count = 0;
			foreach (T value in GetData()) {
				if (filter(value)) {
					++count;
				}
			}
			return count;
		}

		/// <summary>
		/// Builds a new list of the matches and keeps their order. It is empty when nothing
		/// matches.
		/// </summary>
		public List<T> Select (Func<T, bool> filter)
		{
			List<T> result = new List<T> ();
			foreach (T value in GetData()) {
				if (filter (value)) {
					result.Add (value);
				}
			}
			return result;
		}
		
		public virtual List<T> SelectAll()
		{
			return GetData();
		}
	}
}
