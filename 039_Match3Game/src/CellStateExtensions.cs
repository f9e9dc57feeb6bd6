/*
 * Counts the forward and backward swap states, both in progress and finished, as swapping; every
 * other cell state is not.
 */
namespace Match3.Game
{
	internal static class CellStateExtensions
	{
		public static bool IsSwapping(this CellState cellState)
		{
			switch (cellState) {
			case CellState.SwappingBackward:
			case CellState.SwappingForward:
			case CellState.SwappedBackward:
			case CellState.SwappedForward:
				return true;
			default:
				return false;
			}
		}
	}
}
