/*
 * Classifies break types as vertical lines (Up, Down, Center) or horizontal lines (Left, Right,
 * Center); IsLine accepts either group, and every other break type is not a line.
 */
namespace Match3.Game
{
	internal static class BreakTypeExtensions
	{
		public static bool IsLineVertical(this BreakType type)
		{
			switch (type) {
			case BreakType.LineVerticalUp: return true;
			case BreakType.LineVerticalDown: return true;
			case BreakType.LineVerticalCenter: return true;
			default: return false;
			}
		}

		public static bool IsLineHorizontal(this BreakType type)
		{
			switch (type) {
			case BreakType.LineHorizontalLeft: return true;
			case BreakType.LineHorizontalRight: return true;
			case BreakType.LineHorizontalCenter: return true;
			default: return false;
			}
		}

		public static bool IsLine(this BreakType type)
			=> type.IsLineVertical() || type.IsLineHorizontal();
	}
}
