/*
 * Kind of player move: horizontal swap, vertical swap or double tap.
 */
namespace Match3.Game
{
	public enum MoveType
	{
		HorizontalSwap,
		VerticalSwap,
		DoubleTap
	}
}
