/*
 * Dictionary helpers: an Option-returning lookup and a per-pair ForEach. GetValueOption gives Some
 * even when the stored value is null, and None only for a missing key.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Utils.Extensions
{
    public static class DictionaryExtensions
    {
        public static Option<V> GetValueOption<K, V>(this Dictionary<K, V> dictionary, K key)
        {
            V value;
            return dictionary.TryGetValue(key, out value) ? new Some<V>(value) : new None<V>();
        }

        public static void ForEach<K, V>(this Dictionary<K, V> dictionary, Action<KeyValuePair<K, V>> action)
        {
            foreach (var pair in dictionary)
            {
                action(pair);
            }
        }
    }
}
