/*
 * Maps a ComparisonFunc onto the sign of Comparer<T>.Default.Compare, so for example Less with 2
 * and 5 gives -1 < 0, true. Comparer<T>.Default orders null before any value, and an undefined
 * enum value throws ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Conditions
{
	public static class ComparisonFuncExtension
	{
		public static bool Compare<T>(this ComparisonFunc func, T lhs, T rhs)
		{
			var compareResult = Comparer<T>.Default.Compare(lhs, rhs);

			switch (func)
			{
				case ComparisonFunc.Less:
				{
					return compareResult < 0;
				}
				case ComparisonFunc.LessOrEqual:
				{
					return compareResult <= 0;
				}
				case ComparisonFunc.Equals:
				{
					return compareResult == 0;
				}
				case ComparisonFunc.NotEquals:
				{
					return compareResult != 0;
				}
				case ComparisonFunc.Greater:
				{
					return compareResult > 0;
				}
				case ComparisonFunc.GreaterOrEquals:
				{
					return compareResult >= 0;
				}
				default:
				{
					throw new ArgumentException("Unknown comparison function", nameof(func));
				}
			}
		}
	}
}
