/*
 * Parses a ratio setting in one of two modes. Text starting with "+" or "-" becomes an integer
 * OffsetOfDefault, and anything else becomes a float array of Factors. The input must not be null
 * because it is trimmed first.
 */
using System;
using Lime;

namespace Match3.Game
{
	public class BoardTrashPeriodRatio
	{
		public int OffsetOfDefault;
		public float[] Factors;

		public static BoardTrashPeriodRatio Parse(string s)
		{
			if (!TryParse(s, out var value)) {
				throw new FormatException("Unable to parse BoardTrashPeriodRatio value");
			}

			return value;
		}

		public static bool TryParse(string s, out BoardTrashPeriodRatio result)
		{
			result = new BoardTrashPeriodRatio();
			s = s.Trim();
			if (s.StartsWith("+") || s.StartsWith("-")) {
				// offsets mode
				return int.TryParse(s, out result.OffsetOfDefault);
			}

			// An offset of -1 marks factors mode.
			result.OffsetOfDefault = -1;
			return Toolbox.TryParseFloatArray(s, ref result.Factors);
		}
	}
}
