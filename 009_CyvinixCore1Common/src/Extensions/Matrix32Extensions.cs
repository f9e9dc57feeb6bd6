#pragma warning disable CA1303  // Do not pass literals as localized parameters

namespace Cyvinix.Core1.Common.Extensions
{
	using System;
	using Lime;

	public static class Matrix32Extensions
	{
		/// <summary>
		/// Returns true if float values are considered equal (1.00000001 is equal to 0.99999993).
		/// </summary>
		public static bool EqualsApproximate(this float value, float other)
		{
			if (value == other)
			{
				return true;
			}
			// Values near 0 cannot be compared by ratio, so an absolute tolerance of 1e-5 is used
			// when other is within it.
			if (Math.Abs(other) <= 1e-5)
			{
				return Math.Abs(value) <= 1e-5;
			}
			// This is a relative tolerance, for example 1.0 against 1.0000005. The division is
			// done in double to avoid float rounding in the ratio.
			return Math.Abs((double)value / other - 1.0) <= 1e-6;
		}

		/// <summary>
		/// Returns true if double values are considered equal (1.000000000000000001 is equal to 0.999999999999999993).
		/// </summary>
		public static bool EqualsApproximate(this double value, double other)
		{
			if (value == other)
			{
				return true;
			}
			// This is the double version, with an absolute 1e-9 near 0 and a relative 1e-11
			// otherwise.
			if (Math.Abs(other) <= 1e-9)
			{
				return Math.Abs(value) <= 1e-9;
			}
			return Math.Abs(value / other - 1) <= 1e-11;
		}

		/// <summary>
		/// Returns true if all of matrix float fields are considered equal. E.g. by the method Float.EqualsApproximate(float value, float other).
		/// </summary>
		public static bool EqualsApproximate(this Matrix32 matrix32, Matrix32 other)
		{
			return matrix32.Equals(other)
				||
				(
					EqualsApproximate(matrix32.TX, other.TX) &&
					EqualsApproximate(matrix32.TY, other.TY) &&
					EqualsApproximate(matrix32.UX, other.UX) &&
					EqualsApproximate(matrix32.UY, other.UY) &&
					EqualsApproximate(matrix32.VX, other.VX) &&
					EqualsApproximate(matrix32.VY, other.VY)
				);
		}

		/// <summary>
		/// Returns true if all of Vector2 fields are considered equal. E.g. by the method Float.EqualsApproximate(float value, float other).
		/// </summary>
		public static bool EqualsApproximate(this Vector2 value, Vector2 other)
		{
			return value.Equals(other) || EqualsApproximate(value.X, other.X) && EqualsApproximate(value.Y, other.Y);
		}
	}
}
