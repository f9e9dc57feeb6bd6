using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game
{
	public partial class PlayBoard
	{
		/// <summary>
		/// A marble kind that is on the board, chosen at random. With hitGoalPreferred true, goal
		/// kinds are chosen when any is present; with false, they are avoided when possible.
		/// </summary>
		private ItemKind GetRandomMarbleKindFromBoard(bool? hitGoalPreferred)
		{
			var kinds = EnumerateOpenedMarblesFromBoard().Select(cell => cell.Item.kind).Distinct().ToList();
			if (hitGoalPreferred.HasValue) {
				var preferred = kinds.Where(kind => goalItemKinds.Contains(kind) == hitGoalPreferred.Value).ToList();
				if (preferred.Count > 0) {
					kinds = preferred;
				}
			}
			return kinds.Count > 0 ? kinds.GetRandom() : ItemKind.None;
		}

		/// <summary>
		/// Whether the cell is one the player swapped in this turn.
		/// </summary>
		private bool IsSwapPoint(IntVector2 position) =>
			IsValidCell(position) && GetCell(position).state == CellState.TestingForMatch;

		/// <summary>
		/// Where a bonus made by the match appears: the swapped cell of the match, or the middle of
		/// the match when it formed by itself.
		/// </summary>
		private bool TryGetCoordinateToSwapMatch(MatchRec match, out IntVector2 position)
		{
			position = match.swapPoint != LogicBoard.InvalidCell ? match.swapPoint : (match.lt + match.rb) / 2;
			return IsValidCell(position);
		}

		private static IEnumerable<IntVector2> GetAllCoordinateInMatches(MatchRec match) => match.Cells;
	}
}
