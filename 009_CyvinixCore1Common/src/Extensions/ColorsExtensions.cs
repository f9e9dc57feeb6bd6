/*
 * Builds three fixed palettes of twelve colors from two channel intensities plus a full channel,
 * all scaled by a darken factor. Lookup wraps the index modulo the palette length.
 */
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class ColorsExtensions
	{
		public static readonly Color4 DarkerGray = new Color4(32, 32, 32);

		private static readonly Color4[] baseColors = MakeColors(204, 153, 1f);
		private static readonly Color4[] accentColors = MakeColors(178, 102, 1f);
		private static readonly Color4[] darkTextColors = MakeColors(30, 20, 0.3f);

		/// <summary>
		/// The index must be non-negative, because a negative i gives a negative remainder and so
		/// an out-of-range index.
		/// </summary>
		public static Color4 BasicColor(int i) => baseColors[i % baseColors.Length];

		public static Color4 AccentColor(int i) => accentColors[i % accentColors.Length];

		public static Color4 DarkTextColor(int i) => darkTextColors[i % darkTextColors.Length];

		private static Color4[] MakeColors(byte i0, byte i1, float darken = 1.0f)
		{
			// With darken 0.3 the casts truncate: 30 becomes 9, 20 becomes 6 and 255 becomes 76.
			i0 = (byte)(darken * i0);
			i1 = (byte)(darken * i1);

			var i2 = (byte)(darken * 255);

			return new[] {
				new Color4(i2, i1, i1),
				new Color4(i2, i0, i1),
				new Color4(i2, i2, i1),
				new Color4(i0, i2, i1),
				new Color4(i1, i2, i1),
				new Color4(i1, i2, i0),
				new Color4(i1, i2, i2),
				new Color4(i1, i0, i2),
				new Color4(i1, i1, i2),
				new Color4(i0, i1, i2),
				new Color4(i2, i1, i2),
				new Color4(i2, i1, i0),
			};
		}
	}
}
