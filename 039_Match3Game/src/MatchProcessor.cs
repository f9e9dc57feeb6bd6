/*
 * Finds runs of three or more same-kind items along rows and columns, plus 2x2 squares, on a
 * LogicBoard, and reports each as its top-left and bottom-right corner through a MatchCallback.
 * All searches share FindMatchesInLine and FindMatches2x2, which test cells through
 * IsMatchableCell. FindMatches fills a per-cell matchability cache and turns it on only for the
 * length of its own scan. The per-cell queries and FindMatchesForTip rescan just the lines and
 * squares through the given cells and filter or size what the callbacks report.
 */
using System;
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public class MatchProcessor
	{
		private readonly LogicBoard board;
		/// <summary>
		/// Indexed [x, y]; allocated on the first FindMatches call with the board's size at that
		/// moment.
		/// </summary>
		private bool[,] cellsMatchableCache;
		/// <summary>
		/// While true, IsMatchableCell reads the cache and ignores its ignoreCellStates argument.
		/// </summary>
		private bool isCacheEnabled;
		/// <summary>
		/// When false, a match made only of frozen items is not reported.
		/// </summary>
		private static bool IsFrozenMatchAllowed => Match3GlobalEnvironment.Instance.Config.IsFrozenMatchAllowed;

		public delegate void MatchCallback(IntVector2 lt, IntVector2 rb);

		public MatchProcessor(LogicBoard logicBoard)
		{
			board = logicBoard;
		}

		/// <summary>
		/// Passes scan rows, then columns, then every 2x2 top-left corner, so one cell can be
		/// reported in several overlapping matches.
		/// </summary>
		public void FindMatches(MatchCallback callback, bool dontUseCache = false)
		{
			// The cache is refilled even when dontUseCache is true; only the lookups are then
			// skipped.
			if (cellsMatchableCache == null)
				cellsMatchableCache = new bool[board.Width, board.Height];
			for (int y = 0; y < board.Height; y++)
				for (int x = 0; x < board.Width; x++)
					cellsMatchableCache[x, y] = IsMatchableCell(board.Cells[x, y], false);
			isCacheEnabled = !dontUseCache;
			for (int y = 0; y < board.Height; y++) {
				FindMatchesInLine(new IntVector2(0, y), IntVector2.Right, callback);
			}
			for (int x = 0; x < board.Width; x++) {
				FindMatchesInLine(new IntVector2(x, 0), IntVector2.Down, callback);
			}
			for (int y = 0; y < board.Height - 1; y++) {
				for (int x = 0; x < board.Width - 1; x++)
				{
					FindMatches2x2(new IntVector2(x, y), callback);
				}
			}
			// Turning the cache off again keeps later single-cell queries on live cell state.
			isCacheEnabled = false;
		}

		public bool IsMatchForCellExists(IntVector2 cell, bool ignoreCellStates)
		{
			bool result = false;
			// Each line is scanned in full and the callback only ORs in whether the reported
			// rectangle covers the cell.
			FindMatchesInLine(new IntVector2(0, cell.Y), IntVector2.Right, (lt, rb) => result |= IsMatchInCell(cell, lt, rb), ignoreCellStates);
			if (result)
			{
				return true;
			}
			FindMatchesInLine(new IntVector2(cell.X, 0), IntVector2.Down, (lt, rb) => result |= IsMatchInCell(cell, lt, rb), ignoreCellStates);
			if (result)
			{
				return true;
			}
			FindAll2x2MatchesForCell(cell, (lt, rb) => result |= IsMatchInCell(cell, lt, rb), ignoreCellStates);
			return result;
		}

		/// <summary>
		/// Returns the largest area among matches covering the cell, so a row of 4 and a 2x2 square
		/// both give 4; 0 means no match.
		/// </summary>
		public int GetMatchLengthForCell(IntVector2 cell, bool ignoreCellStates)
		{
			int result = 0;
			FindMatchesInLine(new IntVector2(0, cell.Y), IntVector2.Right, (lt, rb) => GetMatchSizeInCell(cell, lt, rb, ref result), ignoreCellStates);
			FindMatchesInLine(new IntVector2(cell.X, 0), IntVector2.Down, (lt, rb) => GetMatchSizeInCell(cell, lt, rb, ref result), ignoreCellStates);
			FindAll2x2MatchesForCell(cell, (lt, rb) => GetMatchSizeInCell(cell, lt, rb, ref result), ignoreCellStates);
			return result;
		}

		// Looking for matches caused by tip move, ignore other
		public void FindMatchesForTip(IntVector2 leftTop, bool horizontal, MatchCallback matchFunc)
		{
			if (horizontal) {
				FindMatchesInLine(new IntVector2(0, leftTop.Y), IntVector2.Right, matchFunc);
				FindMatchesInLine(new IntVector2(leftTop.X, 0), IntVector2.Down, matchFunc);
				FindMatchesInLine(new IntVector2(leftTop.X + 1, 0), IntVector2.Down, matchFunc);
				FindAll2x2MatchesForCell(leftTop, matchFunc);
				FindAll2x2MatchesForCell(leftTop + IntVector2.Right, matchFunc);
			} else {
				FindMatchesInLine(new IntVector2(leftTop.X, 0), IntVector2.Down, matchFunc);
				FindMatchesInLine(new IntVector2(0, leftTop.Y), IntVector2.Right, matchFunc);
				FindMatchesInLine(new IntVector2(0, leftTop.Y + 1), IntVector2.Right, matchFunc);
				FindAll2x2MatchesForCell(leftTop, matchFunc);
				FindAll2x2MatchesForCell(leftTop + IntVector2.Down, matchFunc);
			}
		}

		private void FindAll2x2MatchesForCell(IntVector2 cell, MatchCallback matchFunc, bool ignoreCellStates = false)
		{
			// Offsets -1..0 make the cell each corner of a square in turn; squares past the edge
			// fail TryGetCell.
			for (int dy = -1; dy <= 0; ++dy) {
				for (int dx = -1; dx <= 0; ++dx) {
					FindMatches2x2(cell + new IntVector2(dx, dy), matchFunc, ignoreCellStates);
				}
			}
		}

		private void FindMatches2x2(IntVector2 cur, MatchCallback callback, bool ignoreCellStates = false)
		{
			if (!board.TryGetCell(cur, out var c) || !IsMatchableCell(c, ignoreCellStates)) {
				return;
			}
			var kind = c.Item.kind;
			var match = true;
			for (int k = 0; k < 2; ++k) {
				for (int p = 0; p < 2; ++p) {
					if (!board.TryGetCell(cur.X + k, cur.Y + p, out var curCell) || !IsMatchableCell(curCell, ignoreCellStates) || curCell.Item.kind != kind) {
						return;
					}
					// match stays true only if all four items are frozen.
					if (!curCell.IsItemFrozen)
						match = false;
				}
			}
			if (!match || IsFrozenMatchAllowed) {
				callback(cur, cur + IntVector2.One);
			}
		}

		private void FindMatchesInLine(IntVector2 cur, IntVector2 step, MatchCallback callback, bool ignoreCellStates = false)
		{
			var prevKind = ItemKind.None;
			var matchLength = 0;
			// Stays true while every item in the current run is frozen.
			var containMatchable = true;
			// cur ends one step past the board, so the final run is flushed after the loop.
			for (; board.IsCellWithinBoard(cur); cur += step)
			{
				var c = board.GetCell(cur);
				var isMatchable = IsMatchableCell(c, ignoreCellStates);
				if (isMatchable && c.Item.kind == prevKind) {
					matchLength++;
					if (!c.IsItemFrozen)
						containMatchable = false;
				}
				else {
					if (matchLength >= 3) {
						if (!containMatchable || IsFrozenMatchAllowed) {
							// For kinds A A A B at x=0..3, at x=3 this reports (0,y) to (2,y).
							callback(cur - step * matchLength, cur - step);
						}
					}
					if (isMatchable) {
						prevKind = c.Item.kind;
						matchLength = 1;
						containMatchable = c.IsItemFrozen;
					}
					else {
						prevKind = ItemKind.None;
						matchLength = 0;
						containMatchable = true;
					}
				}
			}
			if (matchLength >= 3) {
				if (!containMatchable || IsFrozenMatchAllowed) {
					callback(cur - step * matchLength, cur - step);
				}
			}
		}

		private bool IsMatchableCell(Cell c, bool ignoreCellStates)
		{
			if (isCacheEnabled) {
				return (c != null) && cellsMatchableCache[c.X, c.Y];
			}
			else {
				// Any null Item, blocker, mechanic cover, reservation, pending DontMatchTimer or
				// busy state makes the cell unmatchable; ignoreCellStates skips only the state
				// check.
				return c != null &&
					(c.Item?.IsMarble == true)
					&& !c.Item.autoDestroyBonus
					&& c.blocked != CellBlocker.Desert
					&& c.blocked != CellBlocker.Lock
					&& !c.IsGalantine
					&& !c.IsPlague
					&& !MechanicFactory.IsCoverFold(c.Content)
					&& !MechanicFactory.IsMovingHardTrash(c.Content)
					&& !c.isLockedByLongboard
					&& (c.Item.DontMatchTimer == 0f)
					&& !board.IsCellReserved(c.Coordinate)
					&& (ignoreCellStates || c.state == CellState.Idle || c.state == CellState.TestingForMatch || c.state == CellState.Falling || c.state == CellState.Landed);
			}
		}

		private bool IsMatchInCell(IntVector2 cell, IntVector2 lt, IntVector2 rb)
		{
			return cell.X >= lt.X && cell.X <= rb.X && cell.Y >= lt.Y && cell.Y <= rb.Y;
		}

		private void GetMatchSizeInCell(IntVector2 cell, IntVector2 lt, IntVector2 rb, ref int res)
		{
			// size is inclusive, so corners (0,2) and (3,2) give 4 by 1.
			if (cell.X >= lt.X && cell.X <= rb.X && cell.Y >= lt.Y && cell.Y <= rb.Y) {
				var size = rb - lt + IntVector2.One;
				res = Math.Max(res, size.X.Abs() * size.Y.Abs());
			}
		}
	}
}
