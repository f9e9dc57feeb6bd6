/*
 * Covers the play board's spawn weighting, cell selection feedback, tutorial-style move search,
 * long-board area handling and direct cell edits. ReweightAllowedItems turns the allowed kinds,
 * the items on the board, the helper intensity and the registered goal kinds into a weighted pool,
 * allowedItemsReweightedByHelper, where a kind's share is its number of copies. The move searches
 * all walk the moves returned by FindAllMoves and use CheckMatchForTip to learn which items a swap
 * would match and which bonus it would spawn. Selection changes go through a Before/After pair so
 * the old cell plays its deselect animation before the new one plays select.
 */
using Cyvinix.Core1.Common.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Match3.Game.Mechanics;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Rebuilds allowedItemsReweightedByHelper from scratch on each call. Kinds listed more
		/// than once in allowedItems start with a higher base weight, and kinds not listed keep
		/// weight 0 and never enter the pool.
		/// </summary>
		private void ReweightAllowedItems()
		{
			// newWeights starts as a copy of the base weights, so when no marbles are on the board
			// the pool uses the plain allowedItems counts apart from the goal floor below.
			var newWeights = new Dictionary<ItemKind, float>();
			var weights = new Dictionary<ItemKind, float>();
			var amount = new Dictionary<ItemKind, int>();

			// Every enum value gets an entry so later lookups and the sort never miss a key.
			foreach (ItemKind i in Enum.GetValues(typeof(ItemKind)))
			{
				newWeights[i] = 0f;
				weights[i] = 0f;
				amount[i] = 0;
			}

			allowedItems.ForEach(i =>
			{
				weights[i] = weights[i] + 1f;
			});

			allowedItems.ForEach(i =>
			{
				newWeights[i] = newWeights[i] + 1f;
			});

			for (var i = 0; i < Width; i++)
			{
				for (var j = 0; j < Height; j++)
				{
					var c = Cells[i, j];
					if (c?.Item != null)
					{
						amount[c.Item.kind] += 1;
					}
				}
			}

			// Only marble kinds count towards this total; if it is zero the helper adjustment is
			// skipped entirely.
			int sum = amount
				.Sum(kv => kv.Key.IsMarble() ? kv.Value : 0);

			if (sum > 0)
			{
				List<ItemKind> sortedByAmountItems = weights.Keys
					.ToList();
				// Sorts kinds by how many are on the board, most first. Entry [0] gets 10
				// as its helper target and entry [1] gets 5, so a positive intensity favours the
				// kinds already plentiful. Every kind from the enum is in the list, so indexes 0
				// and 1 exist whenever the enum has two values.
				sortedByAmountItems.Sort((ItemKind x, ItemKind y) => { return amount[y] - amount[x]; });

				foreach (ItemKind kind in weights.Keys)
				{
					// Example: if the board holds 12 of kind A, 8 of B and 3 of C, A gets helper
					// target 10, B gets 5 and C gets 1.
					int helperWeight = kind == sortedByAmountItems[0] ? 10 : kind == sortedByAmountItems[1] ? 5 : 1;
					var weight = weights[kind];
					// The helper only reshapes allowed kinds, and only while the current combo
					// chain is no longer than the configured limit.
					if (weight > 0
						&& comboCounter <= Match3GlobalEnvironment.Instance.Config.DirectorDisableIfCombosLongerThan)
					{
						if (HelperIntensity < 0)
						{
							// A negative intensity pulls every weight towards 1, evening out
							// repeated kinds. Example: base weight 3 with intensity -0.5 gives 3 +
							// (1 - 3) * 0.5 = 2.
							weight += (1 - weight) * HelperIntensity.Abs();
						}
						else if (HelperIntensity > 0)
						{
							// A positive intensity moves the weight towards its helper target by
							// that fraction. Example: base weight 1 on the most common kind with
							// intensity 0.5 gives 1 + (10 - 1) * 0.5 = 5.5.
							weight += (helperWeight - weight) * HelperIntensity;
						}
					}

					newWeights[kind] = weight;
				}
			}

			// Taken after the helper step, so the goal floor follows the adjusted weights.
			var maxValueness = newWeights.Values.Max();
			foreach (var goal in goalItemKinds)
			{
				// Goal kinds that are allowed get at least half of the largest weight. Example:
				// largest weight 6 lifts a goal kind at 1 to 3, which becomes 30 copies in the
				// pool.
				if (weights[goal] > 0)
				{
					newWeights[goal] = Mathf.Max(newWeights[goal], maxValueness * 0.5f);
				}
			}

			allowedItemsReweightedByHelper = new List<ItemKind>();
			foreach (var kind in newWeights.Keys)
			{
				// Weights are scaled by 10 and rounded into a copy count.
				// Example: weight 1.5 with a factor of 10 adds 15 copies. A kind whose scaled
				// weight rounds to 0 or below is left out of the pool entirely.
				int patchedWeight = (newWeights[kind] * 10f).Round();
				for (int i = 0; i < patchedWeight; ++i)
				{
					allowedItemsReweightedByHelper.Add(kind);
				}
			}
		}

		/// <summary>
		/// Removes one cornerstone per call, scanning column by column (x outer, y inner), so the
		/// first one found in that order dies.
		/// </summary>
		public void DropCornerstoneOrDecWallStage()
		{
			var damageReason = new DamageReason(nameof(DropCornerstoneOrDecWallStage), null);
			for (int x = 0; x < Width; x++)
			{
				for (int y = 0; y < Height; y++)
				{
					var cell = Cells[x, y];
					if (cell?.Item == null || cell.Item.kind != ItemKind.ItemCornerstoneKind)
					{
						continue;
					}

					// Ice or a gravity cap on the cornerstone's cell is cleared before Die is
					// called on it.
					if (cell.IsIce || cell.IsGravityCap)
					{
						cell.blocked = CellBlocker.None;
					}

					Die(cell, damageReason);
					// Finding a cornerstone restarts the stone spawn countdown and ends the call,
					// leaving SpawnMoreStones unchanged.
					stoneSpawnCounter = StoneSpawnInterval;
					return;
				}
			}
			// With no cornerstone on the board, one pending extra stone spawn is used up instead,
			// never going below zero.
			if (SpawnMoreStones > 0)
			{
				SpawnMoreStones--;
			}
		}

		/// <summary>
		/// Sets the selection without running the deselect and select animations that
		/// ResetSelectedCell goes through.
		/// </summary>
		public void SelectCell(IntVector2 cell)
		{
			selectedCell = cell;
		}

		public void ResetSelectedCell()
		{
			mouseHold = false;
			// Must run while selectedCell still names the old cell, because it reads that cell to
			// play its deselect animation.
			BeforeSelectedCellChange();
			selectedCell = LogicBoard.InvalidCell;
			AfterSelectedCellChange();
		}

		private void BeforeSelectedCellChange()
		{
			// Only an idle cell that holds an item can be visually deselected.
			if (!TryGetCell(selectedCell, out Cell cell) || cell.state != CellState.Idle || cell.Item == null)
			{
				return;
			}

			// Kept in a local because the callback runs after the animation ends, when the cell
			// may hold a different item.
			Item capturedItem = cell.Item;
			var widget = GetItemWidget(cell.Item);
			// Deselect is played only if the widget is currently on the "Select" marker, so a
			// second reset does not replay it.
			if (widget == null || widget.DefaultAnimation.RunningMarkerId != "Select")
			{
				return;
			}
			widget.TryRunAnimation("Deselect");

			// Marbles are shown on the animated layer while selected (see
			// AfterSelectedCellChange), so once Deselect finishes they are handed back with
			// UnAnimateItem.
			if (cell.Item.IsMarble)
			{
				widget.DefaultAnimation.ScheduleAssuredStopped(() =>
				{
					UnAnimateItem(capturedItem);
				}, true);
			}
		}

		private void AfterSelectedCellChange()
		{
			// Same guard as BeforeSelectedCellChange, so no sound or animation plays for an empty,
			// busy or invalid selection.
			if (!TryGetCell(selectedCell, out Cell cell) || cell.state != CellState.Idle || cell.Item == null)
			{
				return;
			}

			Match3GlobalEnvironment.Instance.PlaySound("MarbleSelect");

			if (cell.Item.IsMarble)
			{
				// Marbles are lifted onto the animated items layer for their select animation;
				// other items play "Select" on their existing widget.
				AnimateItem(cell.Item, Board.GetItemAnimationWidgetId(cell.Item.kind), "Select", BoardLayer.AnimatedItems);
			}
			else
			{
				GetItemWidget(cell.Item)?.TryRunAnimation("Select");
			}
		}

		public bool IsScoreVisible
		{
			get
			{
				return scoreContainer.Visible;
			}

			set
			{
				scoreContainer.Visible = value;
			}
		}

		/// <summary>
		/// Both cells must hold items. The pair is matched in either order, so (Kite, AreaBomb) and
		/// (AreaBomb, Kite) give the same configured priority; any pair with no listed combo, such
		/// as two plain marbles, returns -1.
		/// </summary>
		private int GetComboPriority(Cell c1, Cell c2)
		{
			bool ItemsAre(ItemKind kind1, ItemKind kind2)
			{
				return (c1.Item.kind == kind1 && c2.Item.kind == kind2) || (c1.Item.kind == kind2 && c2.Item.kind == kind1);
			}

			if (ItemsAre(ItemKind.ItemFlashBombKind, ItemKind.ItemFlashBombKind))
			{
				return Match3GlobalEnvironment.Instance.Config.LightningLightningPriority;
			}
			else if (ItemsAre(ItemKind.ItemFlashBombKind, ItemKind.AreaBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.LightningBombPriority;
			}
			else if (ItemsAre(ItemKind.ItemFlashBombKind, ItemKind.HorizontalBomb) || ItemsAre(ItemKind.ItemFlashBombKind, ItemKind.VerticalBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.LightningLinePriority;
			}
			else if (ItemsAre(ItemKind.ItemFlashBombKind, ItemKind.Kite))
			{
				return Match3GlobalEnvironment.Instance.Config.LightningKitePriority;
			}
			else if (ItemsAre(ItemKind.Kite, ItemKind.Kite))
			{
				return Match3GlobalEnvironment.Instance.Config.KiteKitePriority;
			}
			else if (ItemsAre(ItemKind.Kite, ItemKind.AreaBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.KiteBombPriority;
			}
			else if (ItemsAre(ItemKind.Kite, ItemKind.HorizontalBomb) || ItemsAre(ItemKind.Kite, ItemKind.VerticalBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.KiteLinePriority;
			}
			else if (ItemsAre(ItemKind.AreaBomb, ItemKind.AreaBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.BombBombPriority;
			}
			else if (ItemsAre(ItemKind.AreaBomb, ItemKind.HorizontalBomb) || ItemsAre(ItemKind.AreaBomb, ItemKind.VerticalBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.BombLinePriority;
			}
			else if (ItemsAre(ItemKind.HorizontalBomb, ItemKind.HorizontalBomb) || ItemsAre(ItemKind.VerticalBomb, ItemKind.VerticalBomb) || ItemsAre(ItemKind.HorizontalBomb, ItemKind.VerticalBomb))
			{
				return Match3GlobalEnvironment.Instance.Config.LineLinePriority;
			}

			return -1;
		}

		public bool FindSwipeToActivateBonus(params ItemKind[] bonusTypes)
		{
			return FindSwipeToActivateBonus(out _, out _, 0, bonusTypes);
		}

		/// <summary>
		/// Walks the moves from FindAllMoves in their returned order and takes the first one where
		/// either cell holds one of bonusTypes. skipBonuses passes over that many qualifying moves
		/// first, so 1 returns the second one.
		/// </summary>
		public bool FindSwipeToActivateBonus(out IntVector2[] swapCells, out FoundMove foundMove, int skipBonuses, params ItemKind[] bonusTypes)
		{
			//Find all cells with possible combo
			var possibleMoves = FindAllMoves();
			foreach (var checkingMove in possibleMoves)
			{
				IntVector2 cellLeftTop = checkingMove.LeftTop;
				IntVector2 cellRightBottom = checkingMove.RightBottom;

				Item leftTopItem = GetCellSafe(cellLeftTop)?.Item;
				Item rightBottomItem = GetCellSafe(cellRightBottom)?.Item;

				// Moves whose cells lack an item on either side are passed over.
				if (leftTopItem != null && rightBottomItem != null)
				{
					if (bonusTypes.Contains(leftTopItem.kind) || bonusTypes.Contains(rightBottomItem.kind))
					{
						if (skipBonuses > 0)
						{
							skipBonuses--;
						}
						else
						{
							swapCells = new IntVector2[] { cellLeftTop, cellRightBottom };
							foundMove = checkingMove;
							return true;
						}
					}
				}
			}

			swapCells = null;
			foundMove = default(FoundMove);
			return false;
		}

		public bool FindDoubleTapToActivateBonus(params ItemKind[] bonusTypes)
		{
			return FindDoubleTapToActivateBonus(out _, 0, bonusTypes);
		}

		/// <summary>
		/// Returns the first item of one of bonusTypes after skipping skip of them. tapCell is
		/// written for skipped items too, but is reset to default when nothing qualifies.
		/// </summary>
		public bool FindDoubleTapToActivateBonus(out IntVector2 tapCell, int skip, params ItemKind[] bonusTypes)
		{
			foreach (Item item in EnumerateItems())
			{
				if (bonusTypes.Contains(item.kind))
				{
					tapCell = item.cell.Coordinate;

					if (skip > 0)
					{
						skip--;
					}
					else
					{
						return true;
					}
				}
			}

			tapCell = default(IntVector2);
			return false;
		}

		public bool FindMatchToMakeBonus(ItemKind kind)
		{
			return FindMatchToMakeBonus(kind, out _, out _, out _, 0);
		}

		/// <summary>
		/// Simulates each swap move with CheckMatchForTip and keeps the first whose result spawns
		/// the wanted bonus. Line bombs follow the swap axis: a horizontal bomb needs a horizontal
		/// swap and a vertical bomb a vertical one. Kite, lightning and line bombs must come from a
		/// single match record, while an area bomb needs exactly two records, as from two crossing
		/// lines. On a false return the out values keep whatever the last checked move left in
		/// them.
		/// </summary>
		public bool FindMatchToMakeBonus(ItemKind kind, out List<IntVector2> matchCells, out List<IntVector2> swapCells, out FoundMove foundMove, int skipMatches = 0)
		{
			var cells = new HashSet<Item>();
			matchCells = new List<IntVector2>();
			swapCells = new List<IntVector2>();
			foundMove = default(FoundMove);

			//Find all cells with possible combo
			var possibleMoves = FindAllMoves();
			foreach (var checkingMove in possibleMoves)
			{
				// Double taps are not swaps, so they cannot form a match here.
				if (checkingMove.Type == MoveType.DoubleTap)
				{
					continue;
				}
				bool isHorizontal = checkingMove.Type == MoveType.HorizontalSwap;

				// The shared collections are emptied per move so results from a rejected move do
				// not carry over.
				cells.Clear();
				matchCells.Clear();
				swapCells.Clear();

				BonusSpawnResult spawnResult = new BonusSpawnResult();
				var matchedParticipants = new Dictionary<MatchRec, List<Item>>();
				CheckMatchForTip(checkingMove.LeftTop, isHorizontal, cells, spawnResult, matchedParticipants);

				if (((kind == ItemKind.Kite && spawnResult.IsKiteSpawned)
					|| (kind == ItemKind.ItemFlashBombKind && spawnResult.IsLightningSpawned)
					|| (kind == ItemKind.HorizontalBomb && spawnResult.IsLineSpawned && isHorizontal)
					|| (kind == ItemKind.VerticalBomb && spawnResult.IsLineSpawned && !isHorizontal))
					&& matchedParticipants.Keys.Count == 1
					|| (kind == ItemKind.AreaBomb && spawnResult.IsAreaBombSpawned && matchedParticipants.Keys.Count == 2))
				{
					foundMove = checkingMove;

					// matchCells holds the matched items plus both swap cells, each added once, so
					// a caller can highlight the whole move.
					matchCells.AddRange(cells.Select(item => item.cell.Coordinate));
					swapCells.Add(checkingMove.LeftTop);

					if (!matchCells.Contains(checkingMove.LeftTop))
					{
						matchCells.Add(checkingMove.LeftTop);
					}

					IntVector2 rightBottomCell = checkingMove.RightBottom;
					swapCells.Add(rightBottomCell);

					if (!matchCells.Contains(rightBottomCell))
					{
						matchCells.Add(rightBottomCell);
					}

					// A qualifying move that is skipped still counts toward skipMatches.
					if (skipMatches > 0)
					{
						skipMatches--;
					}
					else
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Compares every pair of lightning cells, passing their coordinate difference as the swap
		/// direction, and returns the first pair CanSwap accepts, or null when there is none.
		/// </summary>
		public List<IntVector2> FindTwoAdjacentLightnings()
		{
			Cell[] cells = EnumerateCells().Where(c => c.Item != null && c.Item.kind == ItemKind.ItemFlashBombKind).ToArray();

			foreach (var c1 in cells)
				foreach (var c2 in cells)
					if (c2 != c1 && CanSwap(c1.Coordinate, c2.Coordinate - c1.Coordinate))
						return new List<IntVector2>() { c1.Coordinate, c2.Coordinate };

			return null;
		}

		public bool FindMatchableLightning(bool ignoreSupercomboParticipants = false)
		{
			return FindMatchableLightning(out _, out _, ignoreSupercomboParticipants);
		}

		/// <summary>
		/// matchableAdjacentCells is cleared for each lightning, so on success it holds only the
		/// neighbours of the returned lightning.
		/// </summary>
		public bool FindMatchableLightning(out IntVector2 lightning, out List<IntVector2> matchableAdjacentCells, bool ignoreSupercombos = false)
		{
			matchableAdjacentCells = new List<IntVector2>();
			var lightnings = EnumerateCells().Where(c => c.Item != null && c.Item.kind == ItemKind.ItemFlashBombKind);
			var lightningCoords = lightnings.Select(c => c.Coordinate);

			foreach (IntVector2 coord in lightningCoords)
			{
				bool foundSupercombo = false;
				matchableAdjacentCells.Clear();

				foreach (IntVector2 dir in Toolbox.PrimeDirections)
				{
					if (CanSwap(coord, dir))
					{
						matchableAdjacentCells.Add(coord + dir);

						if (ignoreSupercombos && GetCell(coord + dir).Item.IsBonus)
						{
							foundSupercombo = true;
						}
					}
				}

				if (foundSupercombo || (matchableAdjacentCells.Count <= 0))
				{
					continue;
				}

				lightning = coord;
				return true;
			}

			lightning = default(IntVector2);
			return false;
		}

		public bool FindMatch3(ScrollDirection? direction = null, ItemKind? kind = null)
		{
			return FindMatch3(direction, out _, out _, out _, kind);
		}

		/// <summary>
		/// Returns the first swap move, optionally limited to one axis, that matches exactly three
		/// items without spawning any bonus. When kind is given, the first matched item must be of
		/// that kind. Unlike the other searches it has no skip count.
		/// </summary>
		public bool FindMatch3(ScrollDirection? direction, out List<IntVector2> matchCells, out List<IntVector2> swapCells, out FoundMove foundMove, ItemKind? kind = null)
		{
			List<IntVector2> cells = new List<IntVector2>();
			var matchItems = new HashSet<Item>();
			matchCells = new List<IntVector2>();
			swapCells = new List<IntVector2>();
			foundMove = default(FoundMove);

			//Find all cells with possible combo
			var possibleMoves = FindAllMoves();
			foreach (var checkingMove in possibleMoves)
			{
				if (checkingMove.Type == MoveType.DoubleTap)
				{
					continue;
				}
				bool isHorizontal = checkingMove.Type == MoveType.HorizontalSwap;

				// A null direction lets both axes through.
				if (direction == ScrollDirection.Vertical && isHorizontal)
				{
					continue;
				}
				if (direction == ScrollDirection.Horizontal && !isHorizontal)
				{
					continue;
				}

				matchItems.Clear();
				matchCells.Clear();
				swapCells.Clear();

				BonusSpawnResult spawnResult = new BonusSpawnResult();
				var matchedParticipants = new Dictionary<MatchRec, List<Item>>();
				CheckMatchForTip(checkingMove.LeftTop, isHorizontal, matchItems, spawnResult, matchedParticipants);

				if (spawnResult.IsKiteSpawned || spawnResult.IsLightningSpawned || spawnResult.IsAreaBombSpawned || spawnResult.IsLineSpawned)
				{
					continue;
				}

				// More than three items, such as a four in a row, is rejected here.
				if (matchItems.Count != 3 || (kind.HasValue && kind.Value != matchItems.First().kind))
				{
					continue;
				}

				foundMove = checkingMove;
				cells.AddRange(matchItems.Select(item => item.cell.Coordinate));
				foreach (var cell in cells)
				{
					matchCells.Add(cell);
				}

				swapCells.Add(checkingMove.LeftTop);

				if (!matchCells.Contains(checkingMove.LeftTop))
				{
					matchCells.Add(checkingMove.LeftTop);
				}

				IntVector2 rightBottomCell = checkingMove.RightBottom;
				swapCells.Add(rightBottomCell);

				if (!matchCells.Contains(rightBottomCell))
				{
					matchCells.Add(rightBottomCell);
				}

				return true;
			}

			return false;
		}

		public bool FindDoubleMatch3()
		{
			return FindDoubleMatch3(out _, out _, out _);
		}

		/// <summary>
		/// Same search as FindMatch3 but wants exactly six matched items and no bonus, so one swap
		/// clears two separate groups of three.
		/// </summary>
		public bool FindDoubleMatch3(out List<IntVector2> matchCells, out List<IntVector2> swapCells, out FoundMove foundMove)
		{
			List<IntVector2> cells = new List<IntVector2>();
			var matchItems = new HashSet<Item>();
			matchCells = new List<IntVector2>();
			swapCells = new List<IntVector2>();
			foundMove = default(FoundMove);

			//Find all cells with possible combo
			var possibleMoves = FindAllMoves();
			foreach (var checkingMove in possibleMoves)
			{
				if (checkingMove.Type == MoveType.DoubleTap)
				{
					continue;
				}
				bool isHorizontal = checkingMove.Type == MoveType.HorizontalSwap;

				matchItems.Clear();
				matchCells.Clear();
				swapCells.Clear();

				BonusSpawnResult spawnResult = new BonusSpawnResult();
				var matchedParticipants = new Dictionary<MatchRec, List<Item>>();
				CheckMatchForTip(checkingMove.LeftTop, isHorizontal, matchItems, spawnResult, matchedParticipants);

				if (spawnResult.IsKiteSpawned || spawnResult.IsLightningSpawned || spawnResult.IsAreaBombSpawned || spawnResult.IsLineSpawned)
				{
					continue;
				}

				if (matchItems.Count != 6)
				{
					continue;
				}

				foundMove = checkingMove;
				cells.AddRange(matchItems.Select(item => item.cell.Coordinate));
				foreach (var cell in cells)
				{
					matchCells.Add(cell);
				}

				swapCells.Add(checkingMove.LeftTop);

				if (!matchCells.Contains(checkingMove.LeftTop))
				{
					matchCells.Add(checkingMove.LeftTop);
				}

				IntVector2 rightBottomCell = checkingMove.RightBottom;
				swapCells.Add(rightBottomCell);

				if (!matchCells.Contains(rightBottomCell))
				{
					matchCells.Add(rightBottomCell);
				}

				return true;
			}

			return false;
		}


		/// <summary>
		/// Runs after the base class advances the area so the move finder, the monitor and the
		/// board centre all use the new area. The monitor gets a 1-based phase number, so area
		/// index 0 is reported as phase 1.
		/// </summary>
		public override void StartNextLongboardArea()
		{
			base.StartNextLongboardArea();
			movesFinder.Start();
			BoardMonitor?.Change(editor => editor.BoardPhase = CurrentLongboardAreaIndex + 1);
			UpdateBoardCenter();
			OnAreaChanged?.Invoke();
		}

		/// <summary>
		/// The long-board bounds are cached in the min and max cell fields. Setting them equal
		/// marks the cache stale; the next call with an active area recomputes them through
		/// CalcBoardMaxMins.
		/// </summary>
		public override IntRectangle GetDrawingArea()
		{
			if (!IsLongboard || IsStartTransitionAnimation)
			{
				minValidActiveAreaCellForLongBoard = maxValidActiveAreaCellForLongBoard;
				return base.GetDrawingArea();
			}
			if (CurrentLongboardAreaIndex < 0)
			{
				return base.GetDrawingArea();
			}
			if (minValidActiveAreaCellForLongBoard == maxValidActiveAreaCellForLongBoard)
			{
				CalcBoardMaxMins(out minValidActiveAreaCellForLongBoard, out maxValidActiveAreaCellForLongBoard);
			}
			// The max cell is inclusive, so one is added to put the last valid cell inside the
			// rectangle.
			return new IntRectangle(minValidActiveAreaCellForLongBoard, maxValidActiveAreaCellForLongBoard + IntVector2.One);
		}

		/// <summary>
		/// Kinds added here get the goal floor in ReweightAllowedItems the next time it runs.
		/// </summary>
		public void RegisterGoalItemKind(ItemKind itemKind)
		{
			goalItemKinds.Add(itemKind);
		}

		private bool IsCalculatedMesh()
		{
			return IsNeedCalculatedMesh;
		}

		public void FireBoardAnimation(string effectId, float delay = 0, bool force = false)
		{
			OnFireBoardAnimation?.Invoke(effectId, delay, force);
		}

		/// <summary>
		/// Acts as a toggle: a cell without this bonus gets a fresh bonus item, while a cell that
		/// already has it gets a random item instead, so two calls with the same bonus undo the
		/// first.
		/// </summary>
		public void SetBonus(Cell cell, ItemKind bonus)
		{
			// try change of kind to bonus
			if (cell.Item == null || cell.Item.kind != bonus)
			{
				UnAnimateItem(cell.Item);
				cell.Item = new Item
				{
					kind = bonus
				};
			}
			// change kind to other
			else
			{
				cell.Item = GenerateRandomItem(true);
			}
		}

		/// <summary>
		/// Replaces the cell's content with an item of kind, counting what is removed in the
		/// board's statistics. The new item keeps the old item's position, or the cell centre if
		/// the cell was empty.
		/// </summary>
		public void ReplaceItemKind(Cell cell, ItemKind kind)
		{
			Vector2 pos = (cell.Item?.Position ?? CellCenter(cell.Coordinate));
			if (cell.Item != null)
			{
				// Clean runs before the same-kind check, so even a no-op replacement cleans the
				// current item.
				cell.Item.Clean();
				if (cell.Item.kind == kind)
				{
					return;
				}

				UnAnimateItem(cell.Item);
				// Marble kinds index MatchedMarbles at kind - 1; kinds past the array's end are
				// not counted or reported as collected.
				if (cell.Item.IsMarble && (int)cell.Item.kind - 1 < MatchedMarbles.Length)
				{
					MatchedMarbles[(int)cell.Item.kind - 1]++;
					CollectedResource?.Invoke(cell.Item, null, true, DamageReason.FromReplaceItemKind(null));
				}
				if (cell.Item.IsBonusOrFlash)
				{
					switch (cell.Item.kind)
					{
						case ItemKind.Kite:
							ExplodedKites++;
							break;
						case ItemKind.VerticalBomb:
						case ItemKind.HorizontalBomb:
							ExplodedLineBombs++;
							break;
						case ItemKind.AreaBomb:
							ExplodedAreaBombs++;
							break;
						case ItemKind.ItemFlashBombKind:
							ExplodedLightningBombs++;
							break;
					}
				}
				// Each trash variant bumps its own counter, removes its nested blocker and leaves
				// a fresh empty item in place. Any other content just has its kind set to None on
				// the existing item.
				if (MechanicFactory.IsTrash(cell.Content))
				{
					RemovedTrashCount++;
					TryRemoveNestedBlocker(cell.Coordinate, MechanicFactory.IsTrash);
					cell.Item = new Item { kind = ItemKind.None, Position = pos };
				}
				else if (MechanicFactory.IsTrashInnateLevelOne(cell.Content))
				{
					RemovedTrashInnateLevelOneCount++;
					TryRemoveNestedBlocker(cell.Coordinate, MechanicFactory.IsTrashInnateLevelOne);
					cell.Item = new Item { kind = ItemKind.None, Position = pos };
				}
				else if (MechanicFactory.IsTrashInnateLevelTwo(cell.Content))
				{
					RemovedTrashInnateLevelTwoCount++;
					TryRemoveNestedBlocker(cell.Coordinate, MechanicFactory.IsTrashInnateLevelTwo);
					cell.Item = new Item { kind = ItemKind.None, Position = pos };
				}
				else if (MechanicFactory.IsHardTrash(cell.Content))
				{
					RemovedHardTrashCount++;
					TryRemoveNestedBlocker(cell.Coordinate, MechanicFactory.IsHardTrash);
					cell.Item = new Item { kind = ItemKind.None, Position = pos };
				}
				else if (MechanicFactory.IsMovingHardTrash(cell.Content))
				{
					RemovedMovingHardTrashCount++;
					TryRemoveNestedBlocker(cell.Coordinate, MechanicFactory.IsMovingHardTrash);
					cell.Item = new Item { kind = ItemKind.None, Position = pos };
				}
				else
				{
					cell.Item.kind = ItemKind.None;
				}
			}
			else
			{
				cell.Item = new Item { kind = ItemKind.None, Position = pos };
			}
			// A trash target adds a TrashExtra chip instead of an item, and the extra is kept only
			// when both chip creation and setup succeed; the cell keeps its None item either way.
			if (kind.IsTrash())
			{
				var extraTrash = new TrashExtra(kind.GetTrashLevel());
				if (MechanicFactory.TryCreate(mechanicsContainer, extraTrash, out IChip chip) &&
					TrySetupChip(cell.Coordinate, chip, kind, extraTrash))
				{
					cell.Extras.Add(extraTrash);
				}
			}
			else
			{
				cell.Item = new Item { kind = kind, Position = pos };
			}
			// Fires for the newly placed item, so replacing something with a bonus counts as a
			// bonus spawn.
			if (cell.Item.IsBonusOrFlash)
			{
				OnBonusSpawned?.Invoke(cell.Item);
			}
		}

		/// <summary>
		/// Besides the reward event, every dying item refreshes the activity time, invalidates
		/// cached cell values and frees any race reservation on its cell.
		/// </summary>
		protected override void OnItemDying(Cell itemOwner)
		{
			if (itemOwner.Item.withReward)
			{
				ItemWithRewardDied?.Invoke(itemOwner);
			}
			UpdateLastSignificantActivity();
			InvalidateCellValueness();
			cellRaceResolver.Free(itemOwner.Coordinate, reserveByMatchTag);
		}

		public void UpdateLastSignificantActivity(double additionalTime = 0)
		{
			// additionalTime shifts the mark ahead, making the board count as active for that long
			// after now.
			LastSignificantActivity = TimeManager.Instance.SessionInGameTime + additionalTime;
		}

		/// <summary>
		/// The cell must hold an item. The returned widget is the item's widget after AnimateItem
		/// has run "Match" on it.
		/// </summary>
		public Widget HideMarbleWithAnimation(IntVector2 cellPosition)
		{
			var cell = GetCell(cellPosition);
			AnimateItem(cell.Item, Board.GetItemAnimationWidgetId(cell.Item.kind), "Match", BoardLayer.AnimatedItems);
			return cell.Item.widget;
		}

		/// <summary>
		/// Every existing cell is locked and loses long-board exclusivity. The selection is reset
		/// so no cell stays highlighted through the transition.
		/// </summary>
		public void LockCellsForLongboardTransition()
		{
			for (int i = 0; i < Width; ++i)
			{
				for (int j = 0; j < Height; ++j)
				{
					if (Cells[i, j] != null)
					{
						Cells[i, j].isLockedByLongboard = true;
						Cells[i, j].isLongboardExclusive = false;
					}
				}
			}
			ResetSelectedCell();
		}

		public void DeactivateInfinitySlices()
		{
			infinitySlicesManager.DeactivateMechanics();
		}

		/// <summary>
		/// The cell is reset to idle, empty and unblocked before the spawn is applied, so the spawn
		/// starts from a clean cell.
		/// </summary>
		private void ActivateMysteryBagSpawn(MysteryBagSpawn spawn, IntVector2 cellPos)
		{
			var cell = GetCell(cellPos);
			cell.state = CellState.Idle;
			cell.Item = null;
			cell.blocked = CellBlocker.None;
			ApplyMysteryBagSpawn(spawn, cell);
			// Records the blocker the spawn left as the cell's original one, so it reflects the
			// state after the spawn.
			cell.originallyBlocked = cell.blocked;
			if (cell.Item != null)
			{
				// A spawned item is placed at the cell centre.
				cell.Item.Position = CellCenter(cellPos);
			}
		}
	}
}
