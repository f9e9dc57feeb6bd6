/*
 * Cell race resolver that finds a trash's swap source and whether it can move, lists swap
 * directions from a cell, and reports the current turn.
 */
using Match3.Game.Mechanics;
using Lime;

namespace Match3.Game.Mechanics
{
	public interface IMovingHardTrashResolver : ICellRaceResolver
	{
		bool TryGetSwapSource(IMovingHardTrash movingHardTrash, out IntVector2 source, out bool canMove);
		System.Collections.Generic.ICollection<Direction> GetSwapDirections(IntVector2 source);
		int GetCurrentTurn();
	}
}
