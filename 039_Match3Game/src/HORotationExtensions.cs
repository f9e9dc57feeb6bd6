/*
 * Helpers for a hidden object's four rotations, using the enum's integer value as a count of
 * clockwise quarter turns. Rotate turns a vector and ToDegrees gives -90 per step. Next and Prev
 * wrap around the four values, and Offset reads a per-rotation shift from a four-entry table
 * indexed by that value.
 */
using System;
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public static class HORotationExtensions
	{
		private static readonly IntVector2[] rotationToOffset = {
			new IntVector2(0, 0),
			new IntVector2(0, 1),
			new IntVector2(1, 1),
			new IntVector2(1, 0),
		};

		public static IntVector2 Offset(this HiddenObject.HORotation r)
		{
			return rotationToOffset[(int)r];
		}

		public static IntVector2 Rotate(this HiddenObject.HORotation r, IntVector2 v)
		{
			switch (r)
			{
				case HiddenObject.HORotation.CW0:
					return v;
				case HiddenObject.HORotation.CW90:
					// (1,0) becomes (0,-1).
					return new IntVector2(v.Y, -v.X);
				case HiddenObject.HORotation.CW180:
					return -v;
				case HiddenObject.HORotation.CW270:
					return new IntVector2(-v.Y, v.X);
				default:
					throw new ArgumentOutOfRangeException(nameof(r), r, null);
			}
		}

		public static IntVector2 Rotate(this HiddenObject.HORotation r, int x, int y)
		{
			return Rotate(r, new IntVector2(x, y));
		}

		public static float ToDegrees(this HiddenObject.HORotation r)
		{
			return -90 * (int)r;
		}

		public static HiddenObject.HORotation Next(this HiddenObject.HORotation r)
		{
			int r2 = ((int)r + 1) % 4;
			if (r2 < 0)
				r2 += 4;
			return (HiddenObject.HORotation)r2;
		}

		public static HiddenObject.HORotation Prev(this HiddenObject.HORotation r)
		{
			// From 0, (0 - 1) % 4 is -1, and adding 4 gives 3.
			int r2 = ((int)r - 1) % 4;
			if (r2 < 0)
				r2 += 4;
			return (HiddenObject.HORotation)r2;
		}
	}
}
