/*
 * Plain data for a rectangular long-board region, with per-side flags for a connection and for an
 * extension; only Rect is set here.
 */
using Lime;

namespace Match3.Game
{
	public class LongboardArea
	{
		public IntRectangle Rect;
		public bool IsLeftConnected;
		public bool IsTopConnected;
		public bool IsRightConnected;
		public bool IsBottomConnected;

		public bool HasExtensionAtLeftSide;
		public bool HasExtensionAtTopSide;
		public bool HasExtensionAtRightSide;
		public bool HasExtensionAtBottomSide;

		public LongboardArea(IntRectangle rect)
		{
			Rect = rect;
		}
	}
}
