/*
 * Helpers that shrink lists, fill lists and one- or two-dimensional arrays, lazily deep-copy
 * cloneable sequences and remove a random list element. Each Fill overload that takes a value or a
 * parameterless generator wraps it into the index-based overload, which does the null checks and
 * the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class CollectionsExtensions
	{
		/// <summary>
		/// Removes given number of entries from list.
		/// Returns count of removed entries. If count > 0, list size will be decreased by count.
		/// </summary>
		public static int Trim<T>(this List<T> list, int count)
		{
			if (list != null) {
				// Example: with Count 5, Trim(2) calls Reduce(3), which removes 2 entries and
				// returns 2. When count is 5 or more, newSize is 0 or below, so nothing is removed
				// and 0 is returned.
				return list.Reduce(list.Count - count);
			} else {
				throw new ArgumentNullException(nameof(list));
			}
		}

		/// <summary>
		/// Similar to Trim method. Do not(!) use it for resizing list to zero element.
		/// </summary>
		public static int Reduce<T>(this List<T> list, int newSize)
		{
			if (list == null) {
				throw new ArgumentNullException(nameof(list));
			} else if (newSize > 0 && newSize < list.Count) {
				var toRemove = list.Count - newSize;
				list.RemoveRange(newSize, toRemove);
				return toRemove;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Every slot gets the same value, so with a reference type all slots share one instance.
		/// </summary>
		public static void Fill<T>(this IList<T> list, T value) => Fill(list, index => value);

		/// <summary>
		/// The generator is called once per slot, so each slot can get a fresh object.
		/// </summary>
		public static void Fill<T>(this IList<T> list, Func<T> generator) => Fill(list, index => generator());

		public static void Fill<T>(this IList<T> list, Func<int, T> generator)
		{
			if (list == null) {
				throw new ArgumentNullException(nameof(list));
			}

			if (generator == null) {
				throw new ArgumentNullException(nameof(generator));
			}

			for (var i = 0; i < list.Count; ++i) {
				list[i] = generator.Invoke(i);
			}
		}

		public static void Fill<T>(this T[] array, T value) => Fill(array, index => value);

		public static void Fill<T>(this T[] array, Func<T> generator) => Fill(array, index => generator());

		public static void Fill<T>(this T[] array, Func<int, T> generator)
		{
			if (array == null) {
				throw new ArgumentNullException(nameof(array));
			}

			if (generator == null) {
				throw new ArgumentNullException(nameof(generator));
			}

			for (var i = 0; i < array.Length; ++i) {
				array[i] = generator.Invoke(i);
			}
		}

		public static void Fill<T>(this T[,] array, T value) => Fill(array, (index1, index2) => value);

		public static void Fill<T>(this T[,] array, Func<T> generator) => Fill(array, (index1, index2) => generator());

		public static void Fill<T>(this T[,] array, Func<int, int, T> generator)
		{
			if (array == null) {
				throw new ArgumentNullException(nameof(array));
			}

			if (generator == null) {
				throw new ArgumentNullException(nameof(generator));
			}

			// Dimension 0 is the outer loop, so cells are filled row by row along dimension 1.
			var xlen = array.GetLength(0);
			var ylen = array.GetLength(1);

			for (var x = 0; x < xlen; ++x) {
				for (var y = 0; y < ylen; ++y) {
					array[x, y] = generator.Invoke(x, y);
				}
			}
		}

		public static IEnumerable<T> DeepCopy<T>(this IEnumerable<T> source) where T : ICloneable
		{
			// The null check runs at call time because this method is not an iterator. Cloning
			// waits until enumeration and is repeated on each enumeration.
			if (source != null) {
				return DeepCopyIterator(source);
			} else {
				throw new ArgumentNullException(nameof(source));
			}
		}

		private static IEnumerable<T> DeepCopyIterator<T>(IEnumerable<T> source) where T : ICloneable
		{
			foreach (var entry in source) {
				yield return (T) entry.Clone();
			}
		}

		public static bool TryPopRandom<T>(this IList<T> list, out T result, Random random = null)
		{
			// When no Random is passed, each call creates a new one.
			random = random ?? new Random();

			// On a false return, result is left at default(T).
			result = default(T);

			if (list == null || list.Count == 0) {
				return false;
			}

			var index = random.Next(list.Count);

			result = list[index];

			list.RemoveAt(index);

			return true;
		}
	}
}
