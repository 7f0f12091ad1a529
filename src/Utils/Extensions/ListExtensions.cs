/*
 * Helpers over List<T> built on List and LINQ methods: filtering, mapping, Option lookups of
 * single elements, emptiness checks, flattening and joining. Each returns a new list or value and
 * leaves the receiver unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selririx.Moefan.Utils.Extensions
{
    public static class ListExtensions
    {
        public static List<T> Filter<T>(this List<T> list, Predicate<T> predicate)
        {
            return list.FindAll(predicate);
        }

        public static List<T> FilterNot<T>(this List<T> list, Predicate<T> predicate)
        {
            return list.FindAll(x => !predicate(x));
        }

        public static List<R> Map<T, R>(this List<T> list, Func<T, R> f)
        {
            // ConvertAll yields a new list of the same length and order.
            return list.ConvertAll(x => f(x));
        }

        public static Option<T> FindOption<T>(this List<T> list, Predicate<T> predicate)
        {
            int i = list.FindIndex(predicate);
            // FindIndex gives -1 when nothing matches, which becomes None; a matching null element
            // still gives Some.
            return i < 0 ? new None<T>() : new Some<T>(list[i]);
        }

        public static Option<T> FirstOption<T>(this List<T> list)
        {
            return list.Count == 0 ? new None<T>() : new Some<T>(list[0]);
        }

        public static Option<T> LastOption<T>(this List<T> list)
        {
            return list.Count == 0 ? new None<T>() : new Some<T>(list[list.Count - 1]);
        }

        // Each element paired with its index (Item1 element, Item2 index).
        public static List<Tuple<T, int>> ZipWithIndex<T>(this List<T> list)
        {
            return list.Select((x, i) => Tuple.Create(x, i)).ToList();
        }

        public static bool IsEmpty<T>(this List<T> list)
        {
            return list.Count == 0;
        }

        public static bool NonEmpty<T>(this List<T> list)
        {
            return list.Count > 0;
        }

        public static List<T> Flatten<T>(this List<List<T>> lists)
        {
            // Concatenates the inner lists in order: [[1, 2], [3]] becomes [1, 2, 3].
            return lists.SelectMany(l => l).ToList();
        }

        // Keeps the values of the defined options, in order.
        public static List<T> Flatten<T>(this List<Option<T>> options)
        {
            return options.Where(o => o.IsDefined()).Select(o => o.Get()).ToList();
        }

        public static string MkString<T>(this List<T> list, string separator)
        {
            // string.Join calls ToString on each element, so [1, 2, 3] with ", " gives "1, 2, 3".
            return string.Join(separator, list);
        }
    }
}
