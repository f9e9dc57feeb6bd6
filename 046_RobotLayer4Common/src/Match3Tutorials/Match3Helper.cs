namespace Robot.Layer4.Common.Match3Tutorials
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Lime;
	using Match3.Game.Tutorial;

	/// <summary>
	/// Board searches the match-3 lessons use to find the cells they point at. Each fills the
	/// given lists in place and tells whether anything was found.
	/// </summary>
	public static class Match3Helper
	{
		private static readonly IntVector2[] Directions = { IntVector2.Up, IntVector2.Down, IntVector2.Left, IntVector2.Right };

		/// <summary>
		/// Fills matchCells with every board cell the predicate accepts.
		/// </summary>
		public static bool FindMatchAtCell(ITutorialsEnvironment environment, Func<IntVector2, bool> predicate, List<IntVector2> matchCells)
		{
			matchCells.Clear();
			matchCells.AddRange(environment.EnumerateBoardCoords().Where(predicate));
			return matchCells.Count > 0;
		}

		/// <summary>
		/// Looks for a swap on the board whose match has cells the predicate accepts, in the
		/// match or next to it; matchCells gets those cells and swapCells, when given, the swap.
		/// Neighbours may lie outside the board, so the predicate must accept any position.
		/// </summary>
		public static bool FindMatchAroundSwapCells(ITutorialsEnvironment environment, Func<IntVector2, bool> predicate, List<IntVector2> matchCells, List<IntVector2> swapCells = null)
		{
			return FindSwap(environment, match => match.Concat(match.SelectMany(c => Directions.Select(d => c + d))), predicate, matchCells, swapCells);
		}

		/// <summary>
		/// Looks for a swap whose own cells the predicate accepts; matchCells gets those cells.
		/// </summary>
		public static bool FindMatchAtSwapCells(ITutorialsEnvironment environment, Func<IntVector2, bool> predicate, List<IntVector2> matchCells, List<IntVector2> swapCells = null)
		{
			return FindSwap(environment, null, predicate, matchCells, swapCells);
		}

		/// <summary>
		/// Fills matchCells at once, as FindMatchAtCell does; the returned task ends once the
		/// search has found a cell, searching again each frame until then.
		/// </summary>
		public static IEnumerator<object> FindMatchesAndWait(ITutorialsEnvironment environment, Func<IntVector2, bool> predicate, List<IntVector2> matchCells)
		{
			FindMatchAtCell(environment, predicate, matchCells);
			return WaitForMatches(environment, predicate, matchCells);
		}

		private static IEnumerator<object> WaitForMatches(ITutorialsEnvironment environment, Func<IntVector2, bool> predicate, List<IntVector2> matchCells)
		{
			while (matchCells.Count == 0) {
				yield return null;
				FindMatchAtCell(environment, predicate, matchCells);
			}
		}

		/// <summary>
		/// Tries every horizontal and vertical swap; the cells of a valid one (its swap cells when
		/// area is null) are filtered by the predicate, and the first swap with any left wins.
		/// </summary>
		private static bool FindSwap(ITutorialsEnvironment environment, Func<List<IntVector2>, IEnumerable<IntVector2>> area, Func<IntVector2, bool> predicate, List<IntVector2> matchCells, List<IntVector2> swapCells)
		{
			matchCells.Clear();
			swapCells?.Clear();
			foreach (var coord in environment.EnumerateBoardCoords()) {
				foreach (var horizontal in new[] { true, false }) {
					if (!environment.CheckSwap(coord, horizontal, out var match, out var swap)) {
						continue;
					}
					var found = (area != null ? area(match) : swap).Distinct().Where(predicate).ToList();
					if (found.Count == 0) {
						continue;
					}
					matchCells.AddRange(found);
					swapCells?.AddRange(swap);
					return true;
				}
			}
			return false;
		}
	}
}
