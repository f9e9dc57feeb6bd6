using System;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class NumericExtensions
	{
		/// <summary>
		/// Checks whether the item is between or equal upper and lower values.
		/// </summary>
		/// <typeparam name="T">The type of the item.</typeparam>
		/// <param name="value">The value in question.</param>
		/// <param name="lower">The previous value in range.</param>
		/// <param name="upper">The current value in range.</param>
		/// <returns>
		/// <c>true</c>, if value in the given range, otherwise <c>false</c>.
		/// </returns>
		public static bool IsInRange<T>(this T value, T lower, T upper)
			where T : IComparable<T>
		{
			// With lower greater than upper the result is always false. Both bounds are inclusive.
			return lower.CompareTo(value) <= 0 && value.CompareTo(upper) <= 0;
		}

		/// <returns><c>false</c> if the number is NaN or Infinity, otherwise, <c>true</c> is returned.</returns>
		public static bool IsNumber(this float value)
		{
			return !float.IsNaN(value) && !float.IsInfinity(value);
		}

		public static ulong ToUnsigned(this long value)
		{
			// Negative values become 0. The cast cannot overflow, because the clamp's upper bound
			// is long.MaxValue.
			return (ulong)Math.Clamp(value, 0, long.MaxValue);
		}

		public static uint ToUnsigned(this int value)
		{
			return (uint)Math.Clamp(value, 0, int.MaxValue);
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}
	}
}
