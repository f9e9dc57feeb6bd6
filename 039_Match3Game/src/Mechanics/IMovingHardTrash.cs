/*
 * Chip that moves in a direction and raises Moving, which carries CancelEventArgs, and Moved.
 */
using Match3.Game.Common;

namespace Match3.Game.Mechanics
{
	public interface IMovingHardTrash: IChip
	{
		event MovingHardTrashMoveHandler Moving;
		event MovingHardTrashMoveHandler Moved;

		bool IsMoving { get; }
		void Move(Direction direction);
	}
}
