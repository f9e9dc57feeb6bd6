/*
 * Component-wise helpers for Lime float and integer 2D vectors: absolute value, rounding to
 * integer vectors, sign, Euclidean and Manhattan length, and distance.
 */
using Lime;

namespace Match3.Game.Extensions
{
	public static class GeometryExtensions
	{
		public static Vector2 Abs(this Vector2 vector)
		{
			return new (vector.X.Abs(), vector.Y.Abs());
		}

		public static IntVector2 Abs(this IntVector2 vector)
		{
			return new (vector.X.Abs(), vector.Y.Abs());
		}

		public static IntVector2 Ceiling(this Vector2 vector)
		{
			return new 
				(vector.X.Ceiling(), vector.Y.Ceiling());
		}

		public static IntVector2 Round(this Vector2 vector)
		{
			return new
				(vector.X.Round(), vector.Y.Round());
		}

		public static IntVector2 Floor(this Vector2 vector)
		{
			return new 
				(vector.X.Floor(), vector.Y.Floor());
		}

		public static float Length(this IntVector2 vector)
		{
			// The zero vector returns 0 directly; every other vector converts to a float vector
			// for its length.
			return vector == IntVector2.Zero
				? 0
				: ((Vector2) vector).Length;
		}

		/// <summary>
		/// For example, (3, -4) gives 7, while Length gives 5.
		/// </summary>
		public static int ManhattanLength(this IntVector2 vector)
		{
			return vector.X.Abs() + vector.Y.Abs();
		}

		public static IntVector2 Sign(this Vector2 vector)
		{
			return new (vector.X.Sign(), vector.Y.Sign());
		}
		
		public static IntVector2 Sign(this IntVector2 vector)
		{
			return new (vector.X.Sign(), vector.Y.Sign());
		}
		
		/// <summary>
		/// Euclidean distance; for example, (1, 1) to (4, 5) gives 5.
		/// </summary>
		public static float Distance(this IntVector2 lhs, IntVector2 rhs)
		{
			return (lhs - rhs).Length();
		}
	}
}
