/*
 * Reports whether the board's top row has a teleport endpoint or a spawner decorator.
 * HasOverboardElements computes this once when Subscribe runs, and every check returns it
 * unchanged.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Обозначает наличие на доске порталов или декораторов, касающихся верхнего края экрана.\n\nDenotes weather the board has portal or decorators which are close to the top of the screen corners or not.")]
	public class ConditionMatch3BoardHasOverboardElements : AvailabilityConditionBase
	{
		/// <summary>
		/// Marks a cell with no teleport link. Any other value in teleportTarget or teleportSource
		/// means the cell is a teleport endpoint.
		/// </summary>
		private static readonly IntVector2 InvalidCell = new IntVector2(-1, -1);

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			PlayBoard match3Board = contextSeeker?.FindContext<PlayBoard>();
			bool result = HasOverboardElements(match3Board);

			new DelegatableNaiveConditionSubscription(out subscription,
				onSubscribe: untilSubscribed => onChanged(),
				onCheck: (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					return result;
				}).Start();
		}

		private static bool HasOverboardElements(Board board)
		{
			// A missing board, or one shorter than LogicBoard.DefaultHeight, never counts.
			if (board == null || board.Height < LogicBoard.DefaultHeight)
			{
				return false;
			}
			foreach (var cell in board.EnumerateCells())
			{
				// Only cells with Y of 0 or less are examined.
				if (cell.Y > 0) continue;

				// && binds tighter than ||, so a decorator counts only if the cell has an entry in
				// Decorators and at least one of its mechanics is a spawner decorator. Either
				// teleport field alone is enough.
				if (cell.teleportTarget != InvalidCell || cell.teleportSource != InvalidCell ||
					board.Decorators.TryGetValue(cell.Coordinate, out var mechs) &&
					mechs.Any(MechanicFactory.IsSpawnerDecorator))
				{
					return true;
				}
			}
			return false;
		}
	}
}
