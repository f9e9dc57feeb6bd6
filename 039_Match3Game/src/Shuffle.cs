/*
 * Rearranges the items on a PlayBoard so that the player has a move again. It swaps disjoint pairs
 * of eligible cells at random, and it can first plant a few patterns that are one swap away from a
 * match. Do selects one of two retry schedules. Each TryShuffle attempt clears the
 * reservedForShuffle flags, builds its swap list, applies it and tests the board. If the attempt
 * is rejected, the swaps are reapplied to restore the board. If it is accepted, flying animations
 * and a sound start, and a turn may begin. The reservedForShuffle flag keeps any cell from being
 * used twice within one attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	internal class Shuffle
	{
		/// <summary>
		/// Patterns to plant. '#' marks a cell to fill with one item kind, '*' marks a cell that
		/// CanSwapWith must accept, and '.' is ignored. Each string is one row.
		/// EnumerateBonusPositions also mirrors every map horizontally, vertically and both ways.
		/// </summary>
		static List<string[]> bonusMaps = new List<string[]> {
			new string[] {
				"##*#",
				"..#.",
			},
			new string[] {
				"#.",
				"*#",
				"#.",
				"#.",
			},
			new string[] {
				"##*##",
				"..#..",
			},
			new string[] {
				"#.",
				"#.",
				"*#",
				"#.",
				"#.",
			},
			new string[] {
				"##.",
				"#*#",
			},
			new string[] {
				".#",
				"#*",
				"##",
			},
			new string[] {
				"..#.",
				"##*#",
				"..#.",
			},
			new string[] {
				".#.",
				"#*#",
				".#.",
				".#.",
			},
			new string[] {
				"##*#",
				"..#.",
				"..#.",
			},
			new string[] {
				"#..",
				"*##",
				"#..",
				"#..",
			}
		};

		readonly PlayBoard board;

		/// <summary>
		/// Two cell positions whose items trade places. Every pair built in one attempt is disjoint
		/// from the others, because both of its cells are reserved when it is made.
		/// </summary>
		struct SwapPair
		{
			public IntVector2 pos1;
			public IntVector2 pos2;
		}

		/// <summary>
		/// With preferBonus, each attempt plants up to five patterns and prefers the bonus maps.
		/// Without it, planting happens only in the last fallback attempt. Returns false when every
		/// attempt was rejected.
		/// </summary>
		public static bool Do(PlayBoard board, bool allowMatches, bool preferBonus)
		{
			var shuffle = new Shuffle(board);
			if (preferBonus)
				return shuffle.ShuffleSmart(allowMatches);
			else
				return shuffle.ShuffleRandom(allowMatches);
		}

		private Shuffle(PlayBoard board)
		{
			this.board = board;
		}

		/// <summary>
		/// Tries up to 10 times to reach a board with no match but with a move, when allowMatches
		/// is false. Then it tries up to 10 times where an existing match is also acceptable. Last,
		/// it tries once with one planted match-3 pattern.
		/// </summary>
		bool ShuffleRandom(bool allowMatches)
		{
			if (!allowMatches) {
				for (int attempt = 0; attempt < 10; attempt++) {
					if (TryShuffle(false, 0, false))
						return true;
				}
			}
			for (int attempt = 0; attempt < 10; attempt++) {
				if (TryShuffle(true, 0, false))
					return true;
			}
			if (TryShuffle(true, 1, false))
				return true;
			return false;
		}

		/// <summary>
		/// Has no unplanted fallback: if all 10 or 20 planted attempts fail, it returns false.
		/// </summary>
		bool ShuffleSmart(bool allowMatches)
		{
			if (!allowMatches) {
				for (int attempt = 0; attempt < 10; attempt++) {
					if (TryShuffle(false, 5, true))
						return true;
				}
			}
			for (int attempt = 0; attempt < 10; attempt++) {
				if (TryShuffle(true, 5, true))
					return true;
			}
			return false;
		}

		bool TryShuffle(bool allowMatches, int validMovesCount, bool preferBonus)
		{
			// Reservations from a previous, rejected attempt must not block cells in this one.
			for (int x = 0; x < board.Width; x++) {
				for (int y = 0; y < board.Height; y++) {
					if (board[x, y] != null)
						board[x, y].reservedForShuffle = false;
				}
			}
			var swaps = new List<SwapPair>();
			// Each call reserves the cells it uses, so later calls plant their patterns with the
			// remaining items.
			for (int i = 0; i < validMovesCount; i++) {
				AddValidMoveSwaps(swaps, preferBonus);
			}
			SwapPair pair;
			// Pairs up all remaining eligible cells. An odd leftover cell is not moved.
			while (FindSwapPair(out pair)) {
				swaps.Add(pair);
			}
			if (swaps.Count == 0)
				return false;
			foreach (var swap in swaps)
				board.SwapItems(swap.pos1, swap.pos2);
			// When matches are allowed, the board is rejected only if it has neither a match nor a
			// move. When they are not allowed, any match or a missing move rejects it.
			if ((allowMatches && !board.HasMatches() && !board.HasMoves(false))
				|| (!allowMatches && (board.HasMatches() || !board.HasMoves(false)))) {
				// No cell appears in two pairs, so swapping the same pairs again in any order puts
				// every item back.
				foreach (var swap in swaps)
					board.SwapItems(swap.pos1, swap.pos2);
				return false;
			}
			// Both ends of each pair get an offset back to where their new item came from.
			foreach (var swap in swaps) {
				StartShuffleFlyingEffect(swap.pos1, swap.pos2);
				StartShuffleFlyingEffect(swap.pos2, swap.pos1);
			}
			Match3GlobalEnvironment.Instance.PlaySound("Shuffle");
			if (!board.processingTurn && !board.LockControl() && !board.IsLockedByGameScreenAnimation) {
				board.BeginTurn(true);
			}
			return true;
		}

		/// <summary>
		/// Takes every eligible cell of the most common item kind (path) and a target pattern no
		/// larger than path. Target cells that already hold one of those items are reserved and
		/// kept. Each other target gets the first unreserved path cell swapped into it. If targets
		/// outnumber the remaining path cells, some targets are left unfilled.
		/// </summary>
		void AddValidMoveSwaps(List<SwapPair> swapPairs, bool preferBonus)
		{
			var path = FindItemsForValidMatch();
			if (path == null)
				return;
			var forbidden = FindValidPosition(preferBonus, path.Length);
			if (forbidden != null) {
				for (int i = 0; i < forbidden.Length; i++) {
					for (int j = 0; j < path.Length; j++) {
						if (forbidden[i] == path[j])
							board.GetCell(forbidden[i]).reservedForShuffle = true;
					}
				}
				for (int i = 0; i < forbidden.Length; i++) {
					var to = forbidden[i];
					var from = LogicBoard.InvalidCell;
					if (board.GetCell(to).reservedForShuffle)
						continue;
					for (int j = 0; j < path.Length; j++) {
						if (!board.GetCell(path[j]).reservedForShuffle) {
							from = path[j];
							break;
						}
					}
					if (from != LogicBoard.InvalidCell) {
						board.GetCell(from).reservedForShuffle = true;
						board.GetCell(to).reservedForShuffle = true;
						var sp = new SwapPair {
							pos1 = from,
							pos2 = to
						};
						swapPairs.Add(sp);
						continue;
					}
				}
			}
		}
		
		/// <summary>
		/// Reserves each chosen cell inside the callback, so the second search cannot return pos1.
		/// If no second cell exists, pos1 is released and false is returned.
		/// </summary>
		bool FindSwapPair(out SwapPair pair)
		{
			var pos1 = LogicBoard.InvalidCell;
			var pos2 = LogicBoard.InvalidCell;
			if (board.SpecificCellPositions(CanShuffleCell).ForRandomIn(pos => { 
				pos1 = pos;
				board.GetCell(pos1).reservedForShuffle = true;
			})) {
				if (board.SpecificCellPositions(CanShuffleCell).ForRandomIn(pos => { 
					pos2 = pos;
					board.GetCell(pos2).reservedForShuffle = true;
				})) {
					pair.pos1 = pos1;
					pair.pos2 = pos2;
					return true;
				} else {
					board.GetCell(pos1).reservedForShuffle = false;
				}
			}
			pair.pos1 = pos1;
			pair.pos2 = pos2;
			return false;
		}

		/// <summary>
		/// The cell at to now shows the item that came from from. The offset from from's center
		/// minus to's center starts that item drawn at its old place, with the timer reset to 0.
		/// </summary>
		void StartShuffleFlyingEffect(IntVector2 from, IntVector2 to) 
		{
			var cell = board.GetCell(to);
			cell.state = CellState.FlyingTo;
			cell.timer = 0;
			cell.flyingOffset = board.CellCenter(from) - board.CellCenter(to);
		}

		bool CanShuffle(IntVector2[] position)
		{
			for (int i = 0; i < position.Length; i++) {
				if (!CanShuffleCell(position[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Bonus placements come first when preferred. Match-3 placements are the fallback if none
		/// pass CanShuffle. Returns one placement picked with Toolbox.Random, or null when none
		/// exists.
		/// </summary>
		IntVector2[] FindValidPosition(bool preferBonusPositions, int maxTargets)
		{
			var list = new List<IntVector2[]>();
			if (preferBonusPositions) {
				list = EnumerateBonusPositions(maxTargets)
					.Where(p => CanShuffle(p))
					.ToList();
			}
			if (list.Count == 0) {
				list = EnumerateMatch3Positions()
					.Where(p => CanShuffle(p))
					.ToList();
			}
			return list.Count > 0 ? Toolbox.Random(list) : null;
		}

		/// <summary>
		/// Only kinds at or above ItemMarble1 count. Example: 5 red, 5 blue and 2 green eligible
		/// cells give a random pick between red and blue, with 5 positions. If the largest group
		/// has fewer than 3, the result is null.
		/// </summary>
		IntVector2[] FindItemsForValidMatch()
		{
			var items = new Dictionary<ItemKind, List<IntVector2>>();
			for (int y = 0; y < board.Height; y++)
			for (int x = 0; x < board.Width; x++)
			if (CanShuffleCell(new IntVector2(x, y))) {
				var kind = board[x, y].Item.kind;
				if (kind >= ItemKind.ItemMarble1) {
					List<IntVector2> list;
					if (!items.TryGetValue(kind, out list)) {
						list = new List<IntVector2>();
						items[kind] = list;
					}
					list.Add(new IntVector2(x, y));
				}
			}
			if (items.Count > 0) {
				var max = items.Max(kv => kv.Value.Count);
				if (max >= 3) {
					var a = items.Where(kv => kv.Value.Count == max).Select(kv => kv.Value).GetRandom();
					return a.ToArray();
				}
			}
			return null;
		}

		/// <summary>
		/// Besides the item and obstacle checks, this rejects cells already reserved in the current
		/// attempt. That makes every search in this class skip cells that are already used.
		/// </summary>
		bool CanShuffleCell(IntVector2 cellPos)
		{
			Cell cell;
			return board.TryGetCell(cellPos, out cell)
				&& !cell.reservedForShuffle
				&& cell.Item != null 
				&& cell.state == CellState.Idle 
				&& cell.lockedFromFallingTimer <= 0
				&& !cell.DamagePending
				&& cell.blocked == CellBlocker.None
				&& cell.Item.kind != ItemKind.ItemCornerstoneKind
				&& cell.Item.kind != ItemKind.ItemFlashBombKind
				&& !cell.IsTrash 
				&& !cell.IsTrashInnateLevelOne
				&& !cell.IsTrashInnateLevelTwo
				&& !MechanicFactory.IsHardTrash(cell.Content)
				&& !MechanicFactory.IsMovingHardTrash(cell.Content)
				&& cell.Item.turnLimit <= 0
				&& cell.Item.kind != ItemKind.ItemBlockerBombKind
				&& !cell.isLockedByLongboard;
		}

		/// <summary>
		/// Yields three cells, one per column in a 2-row window, where exactly one cell is off the
		/// line of the other two. The matching cell in the other row must pass CanSwapWith.
		/// Example: x=0, y=0 with u=(1,0,0) gives (0,1), (1,0), (2,0) and needs (0,0). Moving (0,1)
		/// up lines up row 0. The second loop does the same with rows and columns exchanged.
		/// </summary>
		IEnumerable<IntVector2[]> EnumerateMatch3Positions()
		{
			for (int y = 0; y < board.Height - 1; y++)
			for (int x = 0; x < board.Width - 2; x++)
			for (int u1 = 0; u1 < 2; u1++)
			for (int u2 = 0; u2 < 2; u2++)
			for (int u3 = 0; u3 < 2; u3++)
			if (
				(u1 != u2 || u1 != u3)
				&& (u2 != u3 || CanSwapWith(x, y + (1 - u1)))
				&& (u1 != u3 || CanSwapWith(x + 1, y + (1 - u2)))
				&& (u1 != u2 || CanSwapWith(x + 2, y + (1 - u3)))
			) {
				yield return new [] {
					new IntVector2(x, y + u1),
					new IntVector2(x + 1, y + u2),
					new IntVector2(x + 2, y + u3)
				};
			}
			for (int y = 0; y < board.Height - 2; y++)
			for (int x = 0; x < board.Width - 1; x++)
			for (int u1 = 0; u1 < 2; u1++)
			for (int u2 = 0; u2 < 2; u2++)
			for (int u3 = 0; u3 < 2; u3++)
			if (
				(u1 != u2 || u1 != u3)
				&& (u2 != u3 || CanSwapWith(x + (1 - u1), y))
				&& (u1 != u3 || CanSwapWith(x + (1 - u2), y + 1))
				&& (u1 != u2 || CanSwapWith(x + (1 - u3), y + 2))
			) {
				yield return new [] {
					new IntVector2(x + u1, y),
					new IntVector2(x + u2, y + 1),
					new IntVector2(x + u3, y + 2)
				};
			}
			// Four cells in a row with one gap at x+1 or x+2. The gap cell must be swappable, so
			// the far item can be moved in.
			for (int y = 0; y < board.Height; y++)
			for (int x = 0; x < board.Width - 3; x++) {
				if (CanSwapWith(x + 2, y)) {
					yield return new [] {
						new IntVector2(x, y),
						new IntVector2(x + 1, y),
						new IntVector2(x + 3, y)
					};
				}
				if (CanSwapWith(x + 1, y)) {
					yield return new [] {
						new IntVector2(x, y),
						new IntVector2(x + 2, y),
						new IntVector2(x + 3, y)
					};
				}				
			}
			for (int y = 0; y < board.Height - 3; y++)
			for (int x = 0; x < board.Width; x++) {
				if (CanSwapWith(x, y + 2)) {
					yield return new [] {
						new IntVector2(x, y),
						new IntVector2(x, y + 1),
						new IntVector2(x, y + 3)
					};
				}
				if (CanSwapWith(x, y + 1)) {
					yield return new [] {
						new IntVector2(x, y),
						new IntVector2(x, y + 2),
						new IntVector2(x, y + 3)
					};
				}
			}
		}

		/// <summary>
		/// A map qualifies at an offset when every '*' cell passes CanSwapWith. Its '#' count must
		/// also be at most maxTargets, which is the number of available same-kind items. Example: a
		/// 4-wide map read through the mirrored form maps uv (0,0) to map[0][3].
		/// </summary>
		IEnumerable<IntVector2[]> EnumerateBonusPositions(int maxTargets)
		{
			var forms = new List<Func<IntVector2, IntVector2, IntVector2>> {
				(xy, size) => xy,
				(xy, size) => new IntVector2(size.X - xy.X - 1, xy.Y),
				(xy, size) => new IntVector2(xy.X, size.Y - xy.Y - 1),
				(xy, size) => new IntVector2(size.X - xy.X - 1, size.Y - xy.Y - 1)
			};
			foreach (var map in bonusMaps) {
				var size = new IntVector2(map.First().Length, map.Length);
				foreach (var form in forms) {
					for (int x = 0; x <= board.Width - size.X; x++)
					for (int y = 0; y <= board.Height - size.Y; y++) {
						var canMove = true;
						var offs = new IntVector2(x, y);
						var targetsCount = 0;
						for (int u = 0; u < size.X; u++)
						for (int v = 0; v < size.Y; v++) {
							var uv = new IntVector2(u, v);
							var uv1 = form(uv, size);
							var c = map[uv1.Y][uv1.X];
							canMove &= c != '*' || CanSwapWith(offs + uv);
							if (c == '#')
								targetsCount++;
						}
						if (canMove && targetsCount <= maxTargets) {
							var targets = new List<IntVector2>();
							for (int u = 0; u < size.X; u++)
							for (int v = 0; v < size.Y; v++) {
								var uv = new IntVector2(u, v);
								var uv1 = form(uv, size);
								var c = map[uv1.Y][uv1.X];
								if (c == '#') {
									targets.Add(offs + uv);
								}
							}
							yield return targets.ToArray();
						}
					}
				}
			}
		}

		/// <summary>
		/// This test is looser than CanShuffleCell. It ignores reservations, blockers and cell
		/// state, and only needs an in-bounds cell whose item is not a cornerstone.
		/// </summary>
		bool CanSwapWith(int x, int y)
		{
			return 
				board.IsValidCell(x, y)
				&& board[x, y].Item != null
				&& board[x, y].Item.kind != ItemKind.ItemCornerstoneKind;
		}

		bool CanSwapWith(IntVector2 xy) => CanSwapWith(xy.X, xy.Y);
	}
}
