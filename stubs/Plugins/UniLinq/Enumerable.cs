// Stand-in for UniLinq (Unity's copy of LINQ to Objects): not UniLinq; re-exposes the System.Linq.Enumerable members that files importing UniLinq call, and UniLinq.IGrouping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	/// <summary>
	/// Each method hands its arguments unchanged to System.Linq.Enumerable, so results, deferred
	/// execution and exceptions are those of LINQ to Objects. Only GroupBy adds a step: it wraps
	/// each System.Linq group in Grouping, so callers get UniLinq.IGrouping, whose Key and items
	/// come straight from the wrapped group.
	/// </summary>
	public interface IGrouping<TKey, TElement> : System.Linq.IGrouping<TKey, TElement> { }

	public static class Enumerable
	{
		sealed class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
		{
			readonly System.Linq.IGrouping<TKey, TElement> group;
			public Grouping(System.Linq.IGrouping<TKey, TElement> group) { this.group = group; }
			public TKey Key => group.Key;
			public IEnumerator<TElement> GetEnumerator() => group.GetEnumerator();
			IEnumerator IEnumerable.GetEnumerator() => group.GetEnumerator();
		}

		public static IEnumerable<IGrouping<TKey, TSource>> GroupBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) =>
			L.Select(L.GroupBy(source, keySelector), g => (IGrouping<TKey, TSource>)new Grouping<TKey, TSource>(g));

		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.Where(source, predicate);
		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) => L.Select(source, selector);
		public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source) => L.Distinct(source);
		public static IEnumerable<TSource> Skip<TSource>(this IEnumerable<TSource> source, int count) => L.Skip(source, count);
		public static IEnumerable<TSource> Take<TSource>(this IEnumerable<TSource> source, int count) => L.Take(source, count);
		public static IEnumerable<int> Range(int start, int count) => L.Range(start, count);

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.OrderBy(source, keySelector);
		public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.OrderByDescending(source, keySelector);
		public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.ThenBy(source, keySelector);
		public static IOrderedEnumerable<TSource> ThenByDescending<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector) => L.ThenByDescending(source, keySelector);

		public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source) => L.ToList(source);
		public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source) => L.ToArray(source);

		public static TSource First<TSource>(this IEnumerable<TSource> source) => L.First(source);
		public static TSource First<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.First(source, predicate);
		public static TSource Last<TSource>(this IEnumerable<TSource> source) => L.Last(source);
		public static TSource Last<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.Last(source, predicate);
		public static bool Any<TSource>(this IEnumerable<TSource> source) => L.Any(source);
		public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.Any(source, predicate);
		public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value) => L.Contains(source, value);
		public static int Count<TSource>(this IEnumerable<TSource> source) => L.Count(source);
		public static int Count<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => L.Count(source, predicate);

		public static int Sum(this IEnumerable<int> source) => L.Sum(source);
		public static long Sum(this IEnumerable<long> source) => L.Sum(source);
		public static int Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector) => L.Sum(source, selector);
		public static long Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector) => L.Sum(source, selector);
		public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector) => L.Sum(source, selector);
		public static double Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector) => L.Sum(source, selector);

		public static TSource Max<TSource>(this IEnumerable<TSource> source) => L.Max(source);
		public static TResult Max<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) => L.Max(source, selector);
		public static TSource Min<TSource>(this IEnumerable<TSource> source) => L.Min(source);
		public static TResult Min<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) => L.Min(source, selector);
	}
}
