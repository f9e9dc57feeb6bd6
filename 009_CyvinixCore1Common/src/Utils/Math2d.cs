/*
 * Small 2D geometry helpers on Lime vectors and matrices: a point-in-quadrilateral test, and
 * extraction of scale, translation and rotation from a 2D affine matrix.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	public static class Math2d
	{
		/// <summary>
		/// The point is inside when it lies on the same side of all four edges taken in order, so
		/// the corners must go around a convex shape; a point exactly on an edge gets sign 0 there
		/// and fails.
		/// </summary>
		public static bool HitTest(Vector2 point, Vector2 leftTop, Vector2 rightTop, Vector2 rightBottom, Vector2 leftBottom)
		{
			var cross1 = (point.X - leftTop.X) * (rightTop.Y - leftTop.Y) - (point.Y - leftTop.Y) * (rightTop.X - leftTop.X);
			var cross2 = (point.X - rightTop.X) * (rightBottom.Y - rightTop.Y) - (point.Y - rightTop.Y) * (rightBottom.X - rightTop.X);
			var cross3 = (point.X - rightBottom.X) * (leftBottom.Y - rightBottom.Y) - (point.Y - rightBottom.Y) * (leftBottom.X - rightBottom.X);
			var cross4 = (point.X - leftBottom.X) * (leftTop.Y - leftBottom.Y) - (point.Y - leftBottom.Y) * (leftTop.X - leftBottom.X);
			var sign1 = cross1.Sign();
			var sign2 = cross2.Sign();
			var sign3 = cross3.Sign();
			var sign4 = cross4.Sign();
			return (sign1 == sign2) && (sign2 == sign3) && (sign3 == sign4);
		}

		public static Vector2 ExtractScale(this Matrix32 matrix)
		{
			var u = matrix.U;
			var v = matrix.V;
			// A negative U×V cross product means mirrored axes, so the Y scale turns negative; for
			// example, U=(2,0) and V=(0,-3) give (2,-3).
			var vSign = Math.Sign(Vector2.CrossProduct(u, v));
			return new Vector2(u.Length, v.Length * vSign);
		}
		
		public static Vector2 ExtractTranslation(this Matrix32 matrix)
		{
			return matrix.T;
		}
		
		public static float ExtractRotation(this Matrix32 matrix)
		{
			return matrix.U.Atan2Deg;
		}
	}
}
