/*
 * Extension methods that dispose the elements of a collection, or the keys, values or both of a
 * dictionary. The AndClear variants also empty the container afterwards. A null source does
 * nothing, and null elements are skipped.
 */
using System;
using System.Collections.Generic;

namespace Match3.Game.Extensions
{
    public static class DisposableExtensions
    {
        public static void DisposeAllAndClear<T>(this ICollection<T> source)
            where T : IDisposable
        {
            // Disposal runs before Clear; if any Dispose throws, Clear is not reached and the
            // collection keeps all its items.
            source.DisposeAll();
            source?.Clear();
        }

        public static void DisposeAll<T>(this IEnumerable<T> source)
            where T : IDisposable
        {
            if (source is null)
                return;

            // Items are disposed in enumeration order; an exception from one item stops the loop,
            // and later items stay undisposed.
            foreach (var disposable in source)
                disposable?.Dispose();
        }


        public static void DisposeKeysAndClear<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TKey : IDisposable
        {
            source.DisposeKeys();
            source?.Clear();
        }

        public static void DisposeKeys<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TKey : IDisposable
        {
            if (source is null)
                return;

            foreach (var (key, _) in source)
                key?.Dispose();
        }


        public static void DisposeValuesAndClear<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TValue : IDisposable
        {
            source.DisposeValues();
            source?.Clear();
        }

        public static void DisposeValues<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TValue : IDisposable
        {
            if (source is null)
                return;

            foreach (var (_, value) in source)
                value?.Dispose();
        }


        public static void DisposeAllAndClear<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TKey : IDisposable
            where TValue : IDisposable
        {
            // This resolves to the dictionary overload below, not the IEnumerable one, because
            // KeyValuePair does not implement IDisposable.
            source.DisposeAll();
            source?.Clear();
        }

        public static void DisposeAll<TKey, TValue>(this IDictionary<TKey, TValue> source)
            where TKey : IDisposable
            where TValue : IDisposable
        {
            if (source is null)
                return;

            foreach (var (key, value) in source)
            {
                // For each entry, the key is disposed before its value.
                key?.Dispose();
                value?.Dispose();
            }
        }
    }
}
