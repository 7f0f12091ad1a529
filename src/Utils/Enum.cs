// Rewritten from its callers: typed helpers over System.Enum.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selririx.Moefan.Utils
{
	public static class Enum<T> where T : struct, System.Enum
	{
		public static List<T> GetValues()
		{
			return System.Enum.GetValues(typeof(T)).Cast<T>().ToList();
		}

		// Throws ArgumentException when value names no member.
		public static T Parse(string value, bool ignoreCase = false)
		{
			return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
		}

		public static Option<T> ParseOption(string value, bool ignoreCase = false)
		{
			T result;
			if (value != null && System.Enum.TryParse(value, ignoreCase, out result) && System.Enum.IsDefined(typeof(T), result)) {
				return new Some<T>(result);
			}
			return new None<T>();
		}
	}
}
