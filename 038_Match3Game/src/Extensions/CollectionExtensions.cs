/*
 * Extension helpers for sequences, collections and dictionaries. They find the minimum and maximum
 * in one pass, add items in bulk, and look up a key or create its value. They also add to and
 * remove from dictionaries whose values are collections, merge two dictionaries, and repeat a
 * sequence. Most public methods check their arguments first through the private ThrowIfNull and
 * ThrowIfNegative guards. The Repeat overloads then hand off to a private iterator that copies the
 * source into an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Game.Extensions
{
	public static class CollectionExtensions
	{
		public static void MinMax<T>(this IEnumerable<T> source, out T min, out T max) where T : IComparable<T>
		{
			// The identity selector lets both overloads share one pass.
			source.MinMax(Self, out min, out max);
		}

		public static void MinMax<TItem, TResult>(this IEnumerable<TItem> source, Func<TItem, TResult> selector,
			out TResult min, out TResult max) where TResult : IComparable<TResult>
		{
			ThrowIfNull(source, nameof(source));
			ThrowIfNull(selector, nameof(selector));

			min = default;
			max = default;

			// The flag turns true once an element has been seen; if it is still false after the
			// loop, the input was empty and an exception is thrown. For example, {3, 1, 4} gives
			// min 1 and max 4.
			var first = false;

			foreach (var item in source)
			{
				var result = selector(item);

				if (first == false)
				{
					min = result;
					max = result;

					first = true;
				}
				else
				{
					// Strict comparisons leave ties unchanged, so the earliest equal result is
					// kept.
					if (result.CompareTo(min) < 0)
					{
						min = result;
					}

					if (result.CompareTo(max) > 0)
					{
						max = result;
					}
				}
			}

			if (first == false)
			{
				throw new InvalidOperationException($"'{nameof(source)}' has no elements.");
			}
		}

		public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> range)
		{
			ThrowIfNull(source, nameof(source));
			ThrowIfNull(range, nameof(range));

			foreach (var item in range)
			{
				source.Add(item);
			}
		}

		/// <summary>
		/// A count of zero adds nothing, and every added slot gets the same value, so a reference
		/// type is shared across all slots.
		/// </summary>
		public static void AddCount<T>(this ICollection<T> source, int count, T value = default)
		{
			ThrowIfNull(source, nameof(source));
			ThrowIfNegative(count, nameof(count));

			for (var i = 0; i < count; i++)
			{
				source.Add(value);
			}
		}

		/// <summary>
		/// Does not change the dictionary; each missing key yields a fresh instance.
		/// </summary>
		public static TValue GetValueOrCreate<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> source, TKey key)
			where TValue : new()
		{
			ThrowIfNull(source, nameof(source));

			return !source.TryGetValue(key, out var value) ? New<TValue>() : value;
		}

		public static TValue GetValueOrCreateAndAdd<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
			where TValue : new()
		{
			return source.GetValueOrCreateAndAdd(key, New<TValue>);
		}

		/// <summary>
		/// The creation delegate runs only when the key is absent, and its result is stored before
		/// being returned.
		/// </summary>
		public static TValue GetValueOrCreateAndAdd<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key,
			Func<TValue> creation)
		{
			ThrowIfNull(source, nameof(source));
			ThrowIfNull(creation, nameof(creation));

			if (source.TryGetValue(key, out var value))
			{
				return value;
			}

			value = creation();

			source.Add(key, value);

			return value;
		}

		public static void AppendValueCollectionOrCreate<TCollection, TKey, TValue>(this IDictionary<TKey, TCollection> source, TKey key,
			TValue element) where TCollection : ICollection<TValue>, new()
		{
			ThrowIfNull(source, nameof(source));

			if (source.TryGetValue(key, out var collection))
			{
				collection.Add(element);
			}
			else
			{
				source.Add(key, new TCollection {element});
			}
		}

		/// <summary>
		/// Returns false if the key is missing or the element is not in its collection. When
		/// keepEmptyValue is false, a collection left empty has its key removed.
		/// </summary>
		public static bool TryRemoveFromValueCollection<TCollection, TKey, TValue>(this IDictionary<TKey, TCollection> source, TKey key,
			TValue element, bool keepEmptyValue = true) where TCollection : ICollection<TValue>
		{
			ThrowIfNull(source, nameof(source));

			if (source.TryGetValue(key, out var collection) == false || collection.Remove(element) == false)
			{
				return false;
			}

			if (keepEmptyValue == false && collection.Count == 0)
			{
				source.Remove(key);
			}

			return true;
		}

		/// <summary>
		/// Builds a new dictionary and leaves both inputs unchanged. Keys found only in other are
		/// copied as they are. For keys in both, valueResolver(sourceValue, otherValue) decides the
		/// value, so with addition, {a:1} merged with {a:2} gives {a:3}.
		/// </summary>
		public static Dictionary<TKey, TValue> MergeWith<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> source, IReadOnlyDictionary<TKey, TValue> other, Func<TValue, TValue, TValue> valueResolver)
		{
			ThrowIfNull(source, nameof(source));
			ThrowIfNull(other, nameof(other));

			var result = new Dictionary<TKey, TValue>(source);

			if (other.Count == 0)
			{
				return result;
			}

			foreach (var (otherKey, otherValue) in other)
			{
				result[otherKey] = result.TryGetValue(otherKey, out var sourceValue)
					? valueResolver(sourceValue, otherValue)
					: otherValue;
			}

			return result;
		}

		public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source)
		{
			ThrowIfNull(source, nameof(source));

			// A null count makes the iterator endless unless the source is empty.
			return source.RepeatSequenceUnsafe(null);
		}

		public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source, int count)
		{
			ThrowIfNull(source, nameof(source));
			ThrowIfNegative(count, nameof(count));

			// A count of 1 returns the source itself, unbuffered; a count of 0 returns an empty
			// sequence without enumerating the source.
			return count switch
			{
				0 => Enumerable.Empty<T>(),
				1 => source,
				_ => source.RepeatSequenceUnsafe(count)
			};
		}

		/// <summary>
		/// As an iterator, this runs only on the first MoveNext, so the argument checks live in the
		/// public wrappers to fire eagerly. For example, {a, b} with count 3 gives totalCount 6 and
		/// yields a, b, a, b, a, b.
		/// </summary>
		private static IEnumerable<T> RepeatSequenceUnsafe<T>(this IEnumerable<T> sequence, int? count)
		{
			var asArray = sequence.ToArray();
			var sequenceLength = asArray.Length;

			if (sequenceLength == 0)
			{
				yield break;
			}

			var totalCount = count * sequenceLength;

			for (var i = 0; totalCount is null || i < totalCount; i++)
			{
				yield return asArray[i % sequenceLength];
			}
		}

		private static void ThrowIfNull(object value, string paramName = null)
		{
			if (value is null)
			{
				throw new ArgumentNullException(paramName ?? nameof(value));
			}
		}

		private static void ThrowIfNegative(int value, string paramName = null)
		{
			if (value < 0)
			{
				throw new ArgumentOutOfRangeException(paramName ?? nameof(value));
			}
		}

		private static T Self<T>(T value) => value;

		private static T New<T>() where T : new()
		{
			return new T();
		}
	}
}
