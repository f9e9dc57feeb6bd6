/*
 * Handles the player's side of a board turn: the combo hint, starting swaps with their animations,
 * and the gravity pass that moves items into empty cells by straight falls, teleports, diagonal
 * slides and spawns. TrySwap checks both cells, reserves them through cellRaceResolver, marks them
 * SwappingForward and exchanges chips and items. It then hands off to TryAnimateSwap, whose stop
 * callback (or its immediate fallback) sets both cells to SwappedForward or SwappedBackward
 * through ConcludeSwap. DropItemsContinuous does one animated gravity step and DropItemsSimulate
 * settles the board at once; both finish with AdvanceIdleSteps, which counts down static steps
 * before post-processing or EndTurn.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Lime;

using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;

using Match3.Game.Common;

using Yuzu;
using Cyvinix.Core2.Common;
using Match3.Game.Mechanics;

#endregion

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard
	{
		/// <summary>
		/// Shows the hint arrow on the given move, or on FindHighestPriorityCombo's result when
		/// none is given, and does nothing more when that move is already the one shown.
		/// </summary>
		void UpdateComboHighlight(float delta, FoundMove? desiredPosition)
		{
			// The ContainsKey check stops a second call for the same cell from stacking another
			// glow effect.
			void ShowEnergeticHighlights(IntVector2 position)
			{
				if (!energeticHighlights.ContainsKey(position))
				{
					var effect = CreateEffect("EnergeticComboHighlight", BoardLayer.ComboHighlight);
					effect.Position = CellCenter(position);
					effect.RunAnimation("Show");
					energeticHighlights[position] = effect;
				}
			}

			if (Match3GlobalEnvironment.Instance.IsTestingFrameSkipMode)
				return;

			// While input is locked, the hint is removed rather than left on a move the player
			// cannot make.
			if (LockControl() || IsLockedByGameScreenAnimation)
			{
				ClearComboHighlight();
				return;
			}

			var comboMove = desiredPosition ?? FindHighestPriorityCombo();
			// Comparing with comboHighlightPosition keeps the Show animation from restarting for
			// an unchanged move; ClearComboHighlight and InvalidateComboHighlightPos reset it to
			// FoundMove.Invalid so the next call redraws.
			if (comboMove == comboHighlightPosition)
				return;
			// An invalid LeftTop means no combo was found, so any current hint is cleared.
			if (comboMove.LeftTop == LogicBoard.InvalidCell)
			{
				ClearComboHighlight();
				return;
			}

			var desiredPosOffset = new Vector2(0, Match3GlobalEnvironment.Instance.Config.ComboHighlightOffsetY);

			comboHighlight.Position = CellCenter(comboMove.LeftTop) + desiredPosOffset;
			// Horizontal swaps turn the arrow 90 degrees; every other move type turns it 180.
			comboHighlight.Rotation = comboMove.Type == MoveType.HorizontalSwap ? 90 : 180;
			comboHighlight.RunAnimation("Show");
			isComboHighlightShown = true;
			comboHighlightPosition = comboMove;

			// The arrow and comboHighlightPosition are already set at this point, but item timers,
			// glows and the OnHintEmerged event only happen when both cells of the pair hold
			// items.
			var first = GetCellSafe(comboMove.LeftTop);
			var second = GetCellSafe(comboMove.RightBottom);
			if (first?.Item != null && second?.Item != null)
			{
				first.Item.comboHighlightTimer = ComboHighlightTime;
				second.Item.comboHighlightTimer = ComboHighlightTime;
				first.Item.comboHighlightDirection = comboMove.Direction.ToIntVector();
				// The two items point toward each other: the first along the move direction, the
				// second along its inverse.
				second.Item.comboHighlightDirection = comboMove.Direction.Inverse().ToIntVector();
				ShowEnergeticHighlights(first.Coordinate);
				ShowEnergeticHighlights(second.Coordinate);

				OnHintEmerged?.Invoke(comboMove);
			}
		}

		/// <summary>
		/// Always forgets the shown move and raises OnEraseComboHighlight, but plays the Hide
		/// animations and zeroes every item's comboHighlightTimer only while the arrow is shown.
		/// </summary>
		void ClearComboHighlight()
		{
			comboHighlightPosition = FoundMove.Invalid;
			if (isComboHighlightShown)
			{
				comboHighlight.RunAnimation("Hide");
				isComboHighlightShown = false;

				foreach (var i in EnumerateItems())
					i.comboHighlightTimer = 0;

				foreach (var e in energeticHighlights)
				{
					e.Value.RunAnimation("Hide");
				}
			}
			OnEraseComboHighlight?.Invoke();
		}

		/// <summary>
		/// Makes the next UpdateComboHighlight redraw even if the best move is unchanged, without
		/// hiding anything now.
		/// </summary>
		public void InvalidateComboHighlightPos()
		{
			comboHighlightPosition = FoundMove.Invalid;
		}

		int GradientIdxForScoreMultiplier()
		{
			// ScoreMultiplier counts from 1, so a multiplier of 1 reads element 0; a value of 0,
			// or one above the array length, goes out of range.
			return textShaderGradientIdxs[ScoreMultiplier - 1];
		}

		/// <summary>
		/// Marks the items a tip move would match so they play the match highlight: a double tap
		/// marks only the tapped item, and only if CanDoubleTapCell allows it; a swap asks
		/// CheckMatchForTip about the horizontal or vertical pair.
		/// </summary>
		void ShowSwapTipHelper(in FoundMove foundMove)
		{
			var matchedItems = new HashSet<Item>();

			if (foundMove.Type == MoveType.DoubleTap)
			{
				var cell = GetCell(foundMove.LeftTop);
				if (CanDoubleTapCell(cell))
					matchedItems.Add(cell.Item);
			}
			else
			{
				var tipRec = CheckMatchForTip(foundMove.LeftTop, foundMove.Type == MoveType.HorizontalSwap, matchedItems);
				// A non-empty MatchedItems list from the record replaces the set; otherwise the
				// set keeps whatever CheckMatchForTip added to it directly. The ?. makes a null
				// list count as empty.
				if (tipRec.MatchedItems?.Count > 0)
				{
					matchedItems.Clear();
					tipRec.MatchedItems.ForEach(i => matchedItems.Add(i));
				}
			}

			foreach (var item in matchedItems)
			{
				UnAnimateItem(item);
				item.matchHighlightTimer = LogicBoard.MatchHighlightTime;
			}
		}

		/// <summary>
		/// Picks a random move from the MaximumPriority bucket when that is set and has moves,
		/// otherwise from the first non-empty bucket among 0 through 8. Example: with no
		/// MaximumPriority and moves only at priorities 3 and 5, a random priority-3 move is
		/// returned.
		/// </summary>
		bool TryFindMoveTip(IEnumerable<FoundMove> moves, out FoundMove foundMoveTip)
		{
			var foundMove = default(FoundMove);
			if (MaximumPriority != null && MovesByPriority(moves, (int)MaximumPriority).ForRandomIn(m => foundMove = m, null))
			{
				foundMoveTip = foundMove;
				return true;
			}

			for (int i = 0; i <= 8; i++)
			{
				if (MovesByPriority(moves, i).ForRandomIn(m => foundMove = m, null))
				{
					foundMoveTip = foundMove;
					return true;
				}
			}
			// When no bucket holds a move, the out value is left as default and the result is
			// false.
			foundMoveTip = default;
			return false;
		}

		/// <summary>
		/// Tries a real swap first; if that fails on a valid cell holding an idle, unblocked item,
		/// the item plays a directional swing animation instead. Any selected cell is cleared
		/// before either path.
		/// </summary>
		public void TrySwapOrSwing(IntVector2 cellToSwap, int dirX, int dirY)
		{
			ResetSelectedCell();
			// Cell valueness is invalidated both after a successful swap and when the source cell
			// is invalid.
			if (TrySwap(cellToSwap, dirX, dirY) || !IsValidCell(cellToSwap))
			{
				InvalidateCellValueness();
				return;
			}

			// No swing for a missing cell, an empty cell, or a blocked, busy or squeezed cell.
			if (!TryGetCell(cellToSwap, out var cell) ||
				cell.Item == null ||
				cell.blocked != CellBlocker.None ||
				cell.state != CellState.Idle ||
				cell.isSqueezed)
				return;

			var item = cell.Item;
			var swingingItemWidgetId = GetItemAnimationWidgetId(item.kind);
			// The name of the Direction enum value is passed to AnimateItem as the animation to
			// play.
			var dir = new IntVector2 (dirX, dirY).ToDirection ().ToString ();
			AnimateItem(item, swingingItemWidgetId, dir, BoardLayer.Items);

			// When the widget's default animation stops, UnAnimateItem releases the item.
			item.widget?.DefaultAnimation.ScheduleAssuredStopped(() =>
			{
				//unblock item(stop animate item)
				UnAnimateItem(item);
			}, true);
		}

		/// <summary>
		/// Read-only check that shares TrySwap's core rules: one orthogonal step, both cells valid
		/// with no wall between, and both cells holding idle, unblocked, unsqueezed items that can
		/// be reserved for a swap. Unlike TrySwap, it requires an item in the second cell and does
		/// not test auto-destroy, unmatchable, tornado or hard-trash conditions.
		/// </summary>
		public bool CanSwap(IntVector2 from, IntVector2 dir)
		{
			// Rejects diagonals and longer steps: (1,1) fails the sum test, and (2,0) fails the
			// size test.
			if (Math.Abs(dir.X) > 1 || Math.Abs(dir.Y) > 1 || Math.Abs(dir.X) + Math.Abs(dir.Y) > 1) return false;
			var to = from + dir;
			if (!IsValidCell(from) || !IsValidCell(to) || IsWallBetween(from, to))
			{
				return false;
			}

			var first = Cells[from.X, from.Y];
			var second = Cells[to.X, to.Y];

			return
				!first.isSqueezed &&
				!second.isSqueezed &&
				first.Item != null &&
				first.state == CellState.Idle &&
				first.blocked == CellBlocker.None &&
				second.Item != null &&
				second.state == CellState.Idle &&
				second.blocked == CellBlocker.None &&
				cellRaceResolver.CanReserve(from, reserveBySwapTag) &&
				cellRaceResolver.CanReserve(to, reserveBySwapTag);
		}

		public bool TrySwap(IntVector2 cellToSwap, int dirX, int dirY)
		{
			var dir = new IntVector2(dirX, dirY);
			var swapDirection = dir.ToDirection();

			// An Undefined direction rejects the swap before any state changes.
			if (swapDirection == Direction.Undefined)
			{
				return false;
			}

			// Each active pair puts two cells in SwappingForward, so halving the count gives the
			// number of pairs; if MaxSwappingPairs were 2, four such cells would refuse a new
			// swap.
			var swappingItemsCount = EnumerateCells().Count(c => c.state == CellState.SwappingForward) / 2;

			// A cell holding moving hard trash blocks the swap unless movingHardTrashManager has a
			// move in progress from that cell.
			bool IsInactiveMovingHardTrash(Cell cell) =>
				MechanicFactory.IsMovingHardTrash(cell.Content) &&
				!movingHardTrashManager.HasMovingFrom(cell.Coordinate);

			if (MaxSwappingPairs - swappingItemsCount <= 0)
			{
				return false;
			}

			var newCellToSwap = cellToSwap + dir;

			if (!IsValidCell(cellToSwap) ||
				!IsValidCell(newCellToSwap) ||
				IsWallInDirection(cellToSwap, swapDirection))
			{
				return false;
			}

			var first = GetCell(cellToSwap);
			var second = GetCell(newCellToSwap);

			// The target cell may be empty, so its item tests are guarded with &&, while the first
			// cell must hold an item. Squeezed, busy or blocked cells, auto-destroy bonuses,
			// unmatchable items, a tornado on the target, cells that cannot be reserved and
			// inactive moving hard trash all refuse the swap.
			if (first.isSqueezed ||
				second.isSqueezed ||
				first.state != CellState.Idle ||
				second.state != CellState.Idle ||
				first.blocked != CellBlocker.None ||
				second.blocked != CellBlocker.None ||
				first.Item == null || first.Item.autoDestroyBonus ||
				second.Item != null && second.Item.autoDestroyBonus ||
				first.Item.unmatchableItem ||
				second.Item != null && second.Item.unmatchableItem ||
				second.blockedByTornado != 0 ||
				!cellRaceResolver.CanReserve(cellToSwap, reserveBySwapTag) ||
				!cellRaceResolver.CanReserve(newCellToSwap, reserveBySwapTag)
				|| IsInactiveMovingHardTrash(first) 
				|| IsInactiveMovingHardTrash(second)
				)
			{
				return false;
			}

			// Reservations are taken only after every check passes, so a refused swap never holds
			// a cell.
			cellRaceResolver.TryReserve(first.Coordinate, reserveBySwapTag);
			cellRaceResolver.TryReserve(second.Coordinate, reserveBySwapTag);

			// The first cell moves along dir with swapTarget false, and the second moves along
			// -dir with swapTarget true; both timers restart at 0.
			first.state = CellState.SwappingForward;
			first.timer = 0;
			first.direction = dir;
			first.swapTarget = false;

			second.state = CellState.SwappingForward;
			second.timer = 0;
			second.direction = -dir;
			second.swapTarget = true;

			if (first.Item != null)
				first.Item.dontShowBonusWidgetTimeout = 0;
			if (second.Item != null)
				second.Item.dontShowBonusWidgetTimeout = 0;

			if (first.Item != null && second.Item != null)
			{
				//lock of two bonuses and two disco balls swapping
				var lockBonus = first.Item.IsBonus && second.Item.IsBonus;
				// When both items are bonuses or both are flash bombs, only the second item gets
				// lockedSwappingBonus.
				var lockFlash = first.Item.kind == ItemKind.ItemFlashBombKind && second.Item.kind == ItemKind.ItemFlashBombKind;

				if (lockBonus || lockFlash)
					second.Item.lockedSwappingBonus = true;
			}

			// The cells already hold the swapped arrangement when TryAnimateSwap reads them.
			SwapChips(first, second);
			SwapItems(first, second);

			return TryAnimateSwap(swapDirection, first, second, true);
		}

		/// <summary>
		/// Clones the SwapContainer template onto the edge between the two cells, picks an
		/// item-specific animation, captures the items onto its handlers, and runs that animation
		/// (Forward or Backward) along with the directional container animation. Returns false when
		/// either animation cannot run.
		/// </summary>
		bool TryAnimateSwap(Direction swapDirection, Cell firstCell, Cell secondCell, bool swapForward)
		{
			// A direction outside the four listed gives an empty animation name.
			var animationName = swapDirection switch
			{
				Direction.Right => "LeftToRight",
				Direction.Left => "RightToLeft",
				Direction.Down => "UpToDown",
				Direction.Up => "DownToUp",
				_ => string.Empty,
			};
			var swapContainer = BoardAnimsFrame["SwapContainer"].Clone<Widget>();
			var firstHandler = swapContainer.TryFind<Widget>("FirstHandler");
			var secondHandler = swapContainer.TryFind<Widget>("SecondHandler");
			// The cell with the smaller X or Y is chosen; for the horizontal pair (3,5) and (4,5)
			// that is (3,5).
			var leftOrTopCoordinate = firstCell.X < secondCell.X || firstCell.Y < secondCell.Y ? firstCell.Coordinate : secondCell.Coordinate;

			var positionOffset = swapDirection.IsHorizontal() ? Vector2.Right : Vector2.Down;
			// Moving half a cell right or down from that cell's center puts the container on the
			// shared edge, midway between the two centers.
			swapContainer.Position = CellCenter(leftOrTopCoordinate) + positionOffset * LogicBoard.CellSize * 0.5f;
			widgets.AddNode(swapContainer);

			var swapAnimByItems = "CommonSwap";

			var firstItemBonus = firstCell.Item?.IsBonusOrFlash ?? false;
			var secondItemBonus = secondCell.Item?.IsBonusOrFlash ?? false;

			var coveredItemIsBonus = false;
			Item coveredItem = null;

			// A special animation is chosen only when both items are bonuses or flash bombs; in
			// every other case CommonSwap plays.
			if (firstItemBonus && secondItemBonus)
			{
				// The animation follows the second cell's item on a forward swap and the first
				// cell's item on a backward one.
				var swappingItem = swapForward ? secondCell.Item : firstCell.Item;

				if (firstCell.Item.kind == ItemKind.ItemFlashBombKind || secondCell.Item.kind == ItemKind.ItemFlashBombKind)
				{
					// With a flash bomb in the pair, coveredItemIsBonus also decides which handler
					// each item is captured onto below.
					swapAnimByItems = swappingItem.IsBonus ? "BonusWithDiscoBallSwap" : "DiscoBallSwap";
					coveredItemIsBonus = swappingItem.IsBonus;
					coveredItem = firstCell.Item.IsBonus ? firstCell.Item : secondCell.Item;
				}
				else
				{
					// Other bonus pairs choose by kind, and kinds not listed fall back to
					// CommonSwap.
					swapAnimByItems = swappingItem.kind switch
					{
						ItemKind.AreaBomb => "BombWithBonusSwap",
						ItemKind.HorizontalBomb => "LineWithBonusSwap",
						ItemKind.VerticalBomb => "LineWithBonusSwap",
						ItemKind.Kite => "KiteWithBonusSwap",
						_ => "CommonSwap"
					};
				}
			}

			// The items are captured only when the chosen animation exists, its Forward or
			// Backward marker runs, and both handlers exist; otherwise the else branch runs.
			if (swapContainer.Animations.TryFind(swapAnimByItems, out var swapAnimation) &&
				swapAnimation.TryRun(swapForward ? "Forward" : "Backward") &&
				firstHandler != null && secondHandler != null)
			{
				// Each end point is the cell's current item position, or the other cell's center
				// when the cell is empty.
				var firstEndPoint = firstCell.Item?.Position ?? CellCenter(secondCell.Coordinate);
				var secondEndPoint = secondCell.Item?.Position ?? CellCenter(firstCell.Coordinate);
				var capturedFirstItem = firstCell.Item;

				// When CaptureItem succeeds, the original visual is hidden, the widget is unlinked
				// and the cell is emptied until the stop callback respawns the item.
				var firstItemConcluded = CaptureItem(capturedFirstItem, secondEndPoint, coveredItemIsBonus ? firstHandler : secondHandler,
					out var originalFirstItemVisual, out var concludedFirstItemVisual);

				if (firstItemConcluded)
				{
					originalFirstItemVisual.Visible = false;
					DisposeItemWidget(capturedFirstItem);
					firstCell.Item = null;
				}

				var capturedSecondItem = secondCell.Item;

				// Mirrors the first capture: the item heads toward firstEndPoint on the handler
				// the first item did not use.
				var secondItemConcluded = CaptureItem(capturedSecondItem, firstEndPoint, coveredItemIsBonus ? secondHandler : firstHandler,
					out var originalSecondItemVisual, out var concludedSecondItemVisual);

				if (secondItemConcluded)
				{
					originalSecondItemVisual.Visible = false;
					DisposeItemWidget(capturedSecondItem);
					secondCell.Item = null;
				}

				// ScheduleAssuredStopped ends the swap, restores the hidden visuals and respawns the
				// items as dynamic widgets flying to their end points once the swap animation stops.
				swapAnimation.ScheduleAssuredStopped(delegate
				{
					// ConcludeSwap runs before the respawns, so both cells are already in a
					// Swapped state while the items are put back.
					ConcludeSwap(firstCell, secondCell, swapForward);
					if (firstItemConcluded)
					{
						// Return chip's animation settings.
						originalFirstItemVisual.Visible = true;
						// The visual is restored at the item's position and the widget is reset;
						// RespawnItemDynamic then returns the item to its cell and places the
						// widget at firstEndPoint.
						originalFirstItemVisual.Position = capturedFirstItem.Position;
						capturedFirstItem.widget.Reset(false);
						Vector2 nullSpreadVelocity = Vector2.Zero;
						RespawnItemDynamic(capturedFirstItem, widget => MakeDynamicWidget(widget, CellCenter(secondCell.Coordinate), firstEndPoint, out nullSpreadVelocity));
					}

					if (secondItemConcluded)
					{
						// Return chip's animation settings.
						originalSecondItemVisual.Visible = true;
						originalSecondItemVisual.Position = capturedSecondItem.Position;
						capturedSecondItem.widget.Reset(false);
						Vector2 nullSpreadVelocity = Vector2.Zero;
						RespawnItemDynamic(capturedSecondItem, widget => MakeDynamicWidget(widget, CellCenter(firstCell.Coordinate), secondEndPoint, out nullSpreadVelocity));
					}
				}, true);
			}
			else
			{
				// With no animation to play, the swap ends at once.
				ConcludeSwap(firstCell, secondCell, swapForward);
				// The cells are already concluded, so the board carries on without an animation
				// and the cloned container is discarded.
				swapContainer.UnlinkAndDispose();
				Log.Instance.Warning("Swap animation can not be running");
				return false;
			}

			const double percentageOfTimeOffset = 0;
			// If the directional animation cannot run, the container is discarded and false is
			// returned.
			if (!swapContainer.TryRunAnimation(animationName, "Direction", percentageOfTimeOffset))
			{
				swapContainer.UnlinkAndDispose();
				Log.Instance.Warning("Swap animation can not be running");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Both cells of the pair have swapped, so the board's update tests the forward swap for a
		/// match and lets a backward one go idle.
		/// </summary>
		static void ConcludeSwap(Cell firstCell, Cell secondCell, bool swapForward)
		{
			firstCell.state = secondCell.state = swapForward ? CellState.SwappedForward : CellState.SwappedBackward;
		}

		/// <summary>
		/// The item's own widget leaves the board while its clone in the swap container is shown.
		/// </summary>
		void DisposeItemWidget(Item item) => item.widget?.Unlink();

		/// <summary>
		/// The item takes its cell again and its widget goes back onto the board, where setup
		/// places it.
		/// </summary>
		void RespawnItemDynamic(Item item, Action<Widget> setup)
		{
			// The item is written back to item.cell before its widget is looked up, so the cell
			// holds the item even when no widget exists.
			item.cell.Item = item;
			var widget = GetItemWidget(item);
			if (widget == null) {
				return;
			}
			// Only a widget with no parent is added, so a widget still on the board is not added a
			// second time.
			if (widget.Parent == null) {
				widgets.AddNode(widget);
			}
			setup(widget);
		}

		/// <summary>
		/// The swap has already carried the item from its start to its end point, so the widget is
		/// placed at the end and keeps no velocity of its own.
		/// </summary>
		static void MakeDynamicWidget(Widget widget, Vector2 from, Vector2 to, out Vector2 velocity)
		{
			widget.Position = to;
			velocity = Vector2.Zero;
		}

		protected override bool TryMoveMechanicDirectly(Cell sourceCell, Cell targetCell)
		{
			// Cell valueness is invalidated only when the base move succeeds.
			if (base.TryMoveMechanicDirectly(sourceCell, targetCell))
			{
				InvalidateCellValueness();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Moves the item, and any mechanic through TryMoveMechanicDirectly, to the target and puts
		/// the target into the falling state. A source that had just landed hands its timer to the
		/// target; any other source gives the item ItemFallSpeed. The source is emptied, unblocked
		/// and kept from idle falling for FallInterval, or for the spawner interval when it is a
		/// spawner.
		/// </summary>
		void MoveCellContent(Cell from, Cell target, int sideFall, Direction fromDir)
		{
			TryMoveMechanicDirectly(from.Coordinate, target.Coordinate);
			var item = from.Item;
			target.Item = item;
			SetFallingState(target, SetFallingStateAniMode.Default);
			target.sideFall = sideFall;
			if (from.state == CellState.Landed)
			{
				target.timer = from.timer;
			}
			else
			{
				item.fallingSpeed = ItemFallSpeed;
			}
			target.currentFallSource = fromDir;
			from.Item = null;
			from.blocked = CellBlocker.None;
			from.lockedFromIdleFallingTimer = FallInterval;
			if (from.spawner)
			{
				// A spawner records the speed of the item it has just output.
				from.spawnerOutputSpeed = target.Item.fallingSpeed;
				from.lockedFromIdleFallingTimer = Match3GlobalEnvironment.Instance.Config.ItemFallFromSpawnerInterval;
			}
		}

		/// <summary>
		/// Same data move as MoveCellContent, but without animation, timer, speed or spawner
		/// updates, for instant settling.
		/// </summary>
		void MoveCellContentSimulate(Cell from, Cell target, int sideFall, Direction fromDir)
		{
			TryMoveMechanicDirectly(from.Coordinate, target.Coordinate);
			target.Item = from.Item;
			SetFallingState(target, SetFallingStateAniMode.None);
			target.sideFall = sideFall;
			target.currentFallSource = fromDir;
			from.Item = null;
			from.blocked = CellBlocker.None;
		}

		/// <summary>
		/// One animated gravity step: items move into empty cells, then every Landed cell becomes
		/// Idle. Landed items play the Drop animation unless the board is filling.
		/// </summary>
		void DropItemsContinuous()
		{
			DropItemsVariableFallDirectionContinuous();
			for (int i = 0; i < Width; i++)
			{
				for (int j = 0; j < Height; j++)
				{
					var cell = Cells[i, j];

					if (cell == null)
						continue;

					var item = cell.Item;

					if (cell.state == CellState.Landed)
					{
						if (item != null)
						{
							// Drop plays only outside filling and when CanOverrideAnimation allows
							// it; justLanded records what IsItemAnimateFalling reported before the
							// new animation started.
							if (!filling && CanOverrideAnimation(item))
							{
								var animatedFalling = IsItemAnimateFalling(item);

								// A cell locked by a longboard skips Drop, and its item is
								// released from any animation instead.
								if (!cell.isLockedByLongboard)
								{
									AnimateItem(item,
										GetItemAnimationWidgetId(item.kind),
										"Drop",
										BoardLayer.FallingItems);
									if (item.widget != null)
									{
										// A random speed from 0.8 to 1 keeps landings that happen
										// together out of step.
										item.widget.AnimationSpeed = Mathf.RandomFloat(0.8f, 1f);

										var capturedItem = item;
										item.widget.DefaultAnimation.ScheduleAssuredStopped(() =>
										{
											//unblock item(stop animate item)
											UnAnimateItem(capturedItem);
										}, true);
									}
								}
								else if (cell.Item != null)
								{
									UnAnimateItem(cell.Item);
								}

								item.justLanded = animatedFalling;
							}
							if (!cell.isLockedByLongboard)
							{
								var cp = CellCenter(i, j);
								// somethingLanded holds the landing cell's horizontal offset from
								// the board center, divided by 20 cell widths and clamped to [-1,
								// 1]; a cell 5 widths right of center gives 0.25. The last landed
								// cell scanned sets the value.
								somethingLanded = Mathf.Clamp((cp.X - boardCenter.X) / (LogicBoard.CellSize.X * 20), -1, +1);
							}
						}
						// Every Landed cell becomes Idle, with or without an item.
						cell.state = CellState.Idle;
					}
					else if (item != null)
					{
						// Items in cells that did not land in this step lose justLanded.
						item.justLanded = false;
					}
				}
			}

			AdvanceIdleSteps();
		}

		/// <summary>
		/// Settles the board at once: Falling cells are forced to Landed, gravity is simulated with
		/// spawning until nothing moves, then every Landed cell becomes Idle.
		/// </summary>
		void DropItemsSimulate()
		{
			for (int i = 0; i < Width; i++)
			{
				for (int j = 0; j < Height; j++)
					if (Cells[i, j]?.state == CellState.Falling)
						Cells[i, j].state = CellState.Landed;
			}
			DropItemsVariableFallDirectionSimulate(true);
			for (int i = 0; i < Width; i++)
			{
				for (int j = 0; j < Height; j++)
					if (Cells[i, j] != null && Cells[i, j].state == CellState.Landed)
						Cells[i, j].state = CellState.Idle;
			}

			AdvanceIdleSteps();
		}

		/// <summary>
		/// Lists the cells that can be filled, from top to bottom. It repeats straight falls and
		/// teleports until a pass moves nothing, spawns if asked, then applies at most one diagonal
		/// slide; the outer loop repeats until neither phase moves anything. Vacated source cells
		/// join the list, so a gap travels upward.
		/// </summary>
		void DropItemsVariableFallDirectionSimulate(bool spawnItems)
		{
			Cell emptyCells = null;
			foreach (var c in cellsFromTopToBottom)
			{
				if (CanFallTo(c))
					c.AddToList(ref emptyCells);
			}
			bool simulateEnded;
			do
			{
				simulateEnded = true;
				while (true)
				{
					bool loopEnded = true;
					Cell next;
					for (var cell = emptyCells; cell != null; cell = next)
					{
						// next is read before RemoveFromList can unlink the cell.
						next = cell.ListNext;
						Direction fallDir = GetValidFall(cell);
						if (fallDir != Direction.Undefined)
						{
							var from = GetCell(cell.Position + fallDir.ToIntVector());
							MoveCellContentSimulate(from, cell, 0, fallDir);
							loopEnded = false;
							cell.RemoveFromList(ref emptyCells);
							if (CanFallTo(from))
								from.AddToList(ref emptyCells);
						}
						else if (cell.teleportSource != LogicBoard.InvalidCell)
						{
							var from = GetCell(cell.teleportSource);
							if (CanFallFrom(from, false))
							{
								MoveCellContentSimulate(from, cell, 0, cell.FallDirection.Inverse());
								loopEnded = false;
								// A teleported item is registered at its new position.
								ItemRegisterTeleport(cell.Item, cell.Position);
								cell.RemoveFromList(ref emptyCells);
								if (CanFallTo(from))
									from.AddToList(ref emptyCells);
							}
						}
					}
					if (loopEnded)
						break;
					simulateEnded = false;
				}
				if (spawnItems)
					SpawnItemsAndRemoveThemFromTheList(ref emptyCells, noSpecials: true);
				// Only the first slide found is applied in each outer pass; the outer loop then
				// repeats, so straight falls come before further slides.
				for (var cell = emptyCells; cell != null; cell = cell.ListNext)
				{
					int sideFall;
					Diagonal sideFallDir = GetValidSlide(cell, out sideFall);
					if (sideFallDir != Diagonal.Undefined)
					{
						Cell source = GetCell(cell.Position + sideFallDir.ToIntVector());
						MoveCellContentSimulate(source, cell, sideFall, source.FallDirection.Inverse());
						cell.RemoveFromList(ref emptyCells);
						if (CanFallTo(source))
							source.AddToList(ref emptyCells);

						simulateEnded = false;
						if (!spawnItems)
							break;
						SpawnItemsAndRemoveThemFromTheList(ref emptyCells, noSpecials: true);
						break;
					}
				}
			} while (!simulateEnded);
		}

		/// <summary>
		/// Unlike the simulate version, this makes a single pass: each empty cell gets at most one
		/// move per call, vacated sources are not put back on the list, and at most one slide
		/// happens. Teleports here also require no wall at either end.
		/// </summary>
		void DropItemsVariableFallDirectionContinuous()
		{
			Cell emptyCells = null;
			foreach (var c in cellsFromTopToBottom)
			{
				if (CanFallTo(c))
					c.AddToList(ref emptyCells);
			}
			Cell next;
			for (var cell = emptyCells; cell != null; cell = next)
			{
				next = cell.ListNext;
				Direction fallDir = GetValidFall(cell);
				if (fallDir != Direction.Undefined)
				{
					var from = GetCell(cell.Position + fallDir.ToIntVector());

					MoveCellContent(from, cell, 0, fallDir);
					cell.RemoveFromList(ref emptyCells);

					InvalidateCellValueness();
				}
				else if (cell.teleportSource != LogicBoard.InvalidCell)
				{
					var from = GetCell(cell.teleportSource);
					if (
						CanFallFrom(from, cell.lockedFromIdleFallingTimer > 0)
						&& !IsWallInDirection(from.Coordinate, from.FallDirection)
						&& !IsWallInDirection(cell.Coordinate, cell.FallDirection.Inverse())
					)
					{
						MoveCellContent(from, cell, 0, cell.FallDirection.Inverse());

						ItemRegisterTeleport(cell.Item, cell.Position);

						cell.RemoveFromList(ref emptyCells);

						InvalidateCellValueness();
					}
				}
			}
			// Spawning runs before the slide search, and cells that can no longer be filled leave
			// the list first.
			SpawnItemsAndRemoveThemFromTheList(ref emptyCells, noSpecials: false);
			for (var cell = emptyCells; cell != null; cell = cell.ListNext)
			{
				int sideFall;
				Diagonal sideFallDir = GetValidSlide(cell, out sideFall);
				if (sideFallDir != Diagonal.Undefined)
				{
					Cell source = GetCell(cell.Position + sideFallDir.ToIntVector());
					MoveCellContent(source, cell, sideFall, source.FallDirection.Inverse());
					cell.RemoveFromList(ref emptyCells);
					SpawnItemsAndRemoveThemFromTheList(ref emptyCells, noSpecials: false);

					InvalidateCellValueness();
					break;
				}
			}
		}


		/// <summary>
		/// Counts idleSteps down only while IsFieldStatic2 holds. At zero it first tries pending
		/// color damage or auto-bomb post-processing, then a waitForStaticFieldFlag of 1; either
		/// one re-arms DefaultIdleSteps for another static wait, and EndTurn runs only when neither
		/// applies. With the flag at 1 and nothing pending, the turn ends after two full waits.
		/// </summary>
		void AdvanceIdleSteps()
		{
			if (idleSteps > 0 && IsFieldStatic2())
			{
				idleSteps--;

				if (idleSteps == 0)
				{
					// A null colorDamagerManager counts as nothing pending; when it does advance
					// its queue, the || skips PostExplodeAutoBombs for this step.
					bool TryActivatePostProcesses() => (colorDamagerManager?.TryAdvancePendingQueue() ?? false) || PostExplodeAutoBombs();

					if (TryActivatePostProcesses())
					{
						idleSteps = DefaultIdleSteps;
						return;
					}

					if (waitForStaticFieldFlag == 1)
					{
						waitForStaticFieldFlag = 2;
						idleSteps = DefaultIdleSteps;
						return;
					}

					EndTurn();
				}
			}
		}

		/// <summary>
		/// Scores how close a cell is to an item: a cornerstone item scores 1, and each valid
		/// fall-source link adds 1 to its source's score. A teleport passes its source's score
		/// through unchanged, and nothing reachable leaves GenericPriority. skipTeleports is a
		/// bitmask of TeleportFlag values already followed, so the same teleport is not followed
		/// twice on one path.
		/// </summary>
		int CalcFallPriority(IntVector2 pos, int skipTeleports = 0)
		{
			var cell = GetCell(pos);

			if (cell.Item != null && cell.Item.kind == ItemKind.ItemCornerstoneKind)
				return 1;

			var priority = GenericPriority;

			foreach (var d in DirectionHelpers.AllDirections)
			{
				if (cell.FallSources.Contains(d))
				{
					var loc = pos + d.ToIntVector();
					if (CheckFallSource(loc, false))
						priority = Mathf.Min(priority, CalcFallPriority(loc, skipTeleports) + 1);
				}
			}
			if (cell.teleportSource != LogicBoard.InvalidCell && (skipTeleports & cell.TeleportFlag) == 0)
			{
				priority = Mathf.Min(priority, CalcFallPriority(cell.teleportSource, skipTeleports | cell.TeleportFlag));
			}
			return priority;
		}

		bool CheckFallSource(IntVector2 pos, bool blockIdle)
		{
			var source = GetCell(pos);
			return CanFallFrom(source, blockIdle) && !IsWallInDirection(pos, source.FallDirection);
		}

		Direction GetValidFall(Cell target)
		{
			var blockIdle = target.lockedFromIdleFallingTimer > 0;

			// A single fall source maps straight to its direction; several sources together give
			// Undefined here and go to the priority search.
			var fallSource = target.FallSources == Directions.Down ? Direction.Down :
							 target.FallSources == Directions.Up ? Direction.Up :
							 target.FallSources == Directions.Left ? Direction.Left :
							 target.FallSources == Directions.Right ? Direction.Right : Direction.Undefined;

			if (fallSource == Direction.Undefined)
			{
				if (target.FallSources == Directions.None)
				{
					return Direction.Undefined;
				}

				var priority = int.MaxValue;
				Direction direction = Direction.Undefined;

				foreach (var d in DirectionHelpers.AllDirections)
				{
					if (target.FallSources.Contains(d))
					{
						var loc = target.Position + d.ToIntVector();
						if (CheckFallSource(loc, blockIdle))
						{
							var p = CalcFallPriority(loc);
							// At GenericPriority, the source in line with the target's own fall
							// direction counts one less, so it wins a tie against a side source.
							if (p == GenericPriority && d.Inverse() == target.FallDirection)
								p--;
							// The strict < keeps the earliest direction in AllDirections order
							// when other scores tie.
							if (p < priority)
							{
								direction = d;
								priority = p;
							}
						}
					}
				}
				return direction;
			}
			if (CheckFallSource(target.Position + fallSource.ToIntVector(), blockIdle))
			{
				return fallSource;
			}

			return Direction.Undefined;
		}

		/// <summary>
		/// Only during filling, records for each item the cells it has slid out of, in the left
		/// list (id 0) or the right list (id 1). Returns true when the item would slide again from
		/// a cell already in that list. The first call creates both lists and never prevents;
		/// outside filling nothing is prevented.
		/// </summary>
		bool PreventSlide(Cell source, int id)
		{
			if (filling)
			{
				if (source.Item.slideHistory == null)
				{
					source.Item.slideHistory = new List<Cell>[] { new List<Cell>(), new List<Cell>() };
				}
				else if (source.Item.slideHistory[id].Contains(source))
				{
					return true;
				}

				source.Item.slideHistory[id].Add(source);
			}

			return false;
		}

		/// <summary>
		/// Checks left slide sources, then right ones, for a diagonal neighbour whose item can fall
		/// and slide. Returns the first such diagonal with sideFall 1 for left or -1 for right, or
		/// Undefined with sideFall 0.
		/// </summary>
		Diagonal GetValidSlide(Cell target, out int sideFall)
		{
			sideFall = 0;
			var blockIdle = target.lockedFromIdleFallingTimer > 0;
			foreach (var d in DirectionHelpers.AllDiagonals)
			{
				if (target.LeftSlideSources.Contains(d))
				{
					var loc = target.Position + d.ToIntVector();
					var source = GetCell(loc);
					// A source whose next cell along its own FallDirection is the same as the
					// target's next cell along the target's FallDirection is skipped.
					var newLoc = loc + source.FallDirection.ToIntVector();
					var pos = target.Position + target.FallDirection.ToIntVector();

					if (CanFallFrom(source, blockIdle))
					{
						// Cornerstone items slide only when the config's CanDropSlide allows it.
						if (source.Item.kind != ItemKind.ItemCornerstoneKind || Match3GlobalEnvironment.Instance.Config.CanDropSlide)
						{
							if (newLoc != pos && CanSlideLeft(loc, true))
							{
								// If the target refuses slides, the whole search stops with
								// Undefined, even when other diagonals remain.
								if (!CanSlideTo(target.Position))
									return Diagonal.Undefined;
								// A slide refused by PreventSlide moves on to the next diagonal.
								if (!PreventSlide(source, 0))
								{
									sideFall = 1;
									return d;
								}
							}
						}
					}
				}
			}
			foreach (var d in DirectionHelpers.AllDiagonals)
			{
				if (target.RightSlideSources.Contains(d))
				{
					var loc = target.Position + d.ToIntVector();
					var source = GetCell(loc);
					var newLoc = loc + source.FallDirection.ToIntVector();
					var pos = target.Position + target.FallDirection.ToIntVector();

					if (CanFallFrom(source, blockIdle))
					{
						if (source.Item.kind != ItemKind.ItemCornerstoneKind || Match3GlobalEnvironment.Instance.Config.CanDropSlide)
						{
							if (newLoc != pos && CanSlideRight(loc, true))
							{
								if (!CanSlideTo(target.Position))
									return Diagonal.Undefined;
								if (!PreventSlide(source, 1))
								{
									sideFall = -1;
									return d;
								}
							}
						}
					}
				}
			}
			return Diagonal.Undefined;
		}

		/// <summary>
		/// Only when SpawnItems reports a spawn are cells that can no longer be filled removed from
		/// the list; otherwise the list is left as it is.
		/// </summary>
		void SpawnItemsAndRemoveThemFromTheList(ref Cell emptyCells, bool noSpecials)
		{
			if (SpawnItems(noSpecials))
			{
				Cell next;
				for (var cell = emptyCells; cell != null; cell = next)
				{
					next = cell.ListNext;
					if (!CanFallTo(cell))
						cell.RemoveFromList(ref emptyCells);
				}
			}
		}
	}
}
