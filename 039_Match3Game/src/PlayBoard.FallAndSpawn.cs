/*
 * Decides colours for random marbles, snapshots and restores the board around a simulated drop,
 * spawns new items at spawner cells, decides whether items may fall or slide, fires auto-destroy
 * bonuses and ice bombs, and resets per-turn state. ReplaceRandomKindItemsWithColoredItems stashes
 * every cell, runs a fall with spawning suppressed, picks a kind for each random marble where it
 * lands, then restores the stash; kinds are written onto the shared Item objects, so they survive
 * the restore. SpawnItems feeds spawners from a custom sequence first and a random generator
 * otherwise, then marks each new item as falling. BeginTurn resets the combo counters that
 * SpawnItems and the random-marble director read later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using Yuzu;

namespace Match3.Game
{

	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver,
		ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver,
		IMatch3EventReactionStrategy.IEnvironment
	{
		private void ReplaceRandomKindItemsWithColoredItems()
		{
			var containsRandomKind = false;
			// Rows run bottom to top and columns left to right; the scan stops early only through
			// the return below, so a board with no random marbles skips the costly simulation.
			for (var i = Height - 1; i >= 0; --i) {
				for (var j = 0; j < Width; ++j) {
					var cell = Cells[j, i];
					if (cell != null && cell.Item != null &&
						cell.Item.kind == ItemKind.ItemRandom) {
						containsRandomKind = true;
					}
				}
			}
			if (!containsRandomKind) {
				return;
			}
			// Test mode picks kinds directly with RandomMarbleKind, with no simulation and no
			// director.
			if (isTestMode) {
				for (var i = Height - 1; i >= 0; --i) {
					for (var j = 0; j < Width; ++j) {
						var cell = Cells[j, i];
						if (cell?.Item != null &&
							cell.Item.kind == ItemKind.ItemRandom) {
							cell.Item.kind = RandomMarbleKind();
						}
					}
				}
				return;
			}
			// First of all we know at this point that the random marbles will fall between the current and 
			// the next turn. So: Items on the board might have already been spawned. And spawning already would
			// interfere our random generation. To prevent this we simulate the drop only suppressing spawning
			// so our next drop will show the same state as we drop with.
			IsHelperIntensityInvalidated = true;
			StashItemsBeforeSimulatingDrop();
			// Effectively only simulates the fall down and does not spawn anything.
			DropItemsVariableFallDirectionSimulate(false);
			// Entries hold (cell, item, x, y); the foreach below names the last two fields i and
			// j, so i is x and j is y when passed on.
			var randomMarbles = new List<Tuple<Cell, Item, int, int>>();
			for (var i = Height - 1; i >= 0; --i) {
				for (var j = 0; j < Width; ++j) {
					var cell = Cells[j, i];
					if (cell != null && cell.Item != null &&
						cell.Item.kind == ItemKind.ItemRandom) {
						randomMarbles.Add(new Tuple<Cell, Item, int, int>(cell, cell.Item, j, i));
					}
				}
			}

			// Only settled, non-random items count (LifeTimer above 0.5). With 40 items at turn
			// start and 33 now, 7 items vanished, which is more than 6, so isBadPlayAfterLongCombo
			// is true.
			var itemsOnBoardNow = EnumerateCells().Count(c => c.Item != null && c.Item.kind != ItemKind.ItemRandom && c.Item.LifeTimer > 0.5f);
			var isBadPlayAfterLongCombo = (itemsOnBoardBeforeCurrentTurnCount - itemsOnBoardNow) > 6;
			var allowToSpawnWorst = IsFunMegaDropAllowed;
			var enableForcedSpawning = IsForcedBonusSpawningEnabled;
			var spawningDirectorDisableIfCombosLongerThan = Match3GlobalEnvironment.Instance.Config.DirectorDisableIfCombosLongerThan;
			foreach (var (cell, randomMarbleKind, i, j) in randomMarbles) {
				// The director runs when the combo is short enough, when the cell has no history,
				// or when its history is mixed; once a long combo has left the cell with only one
				// kind in its history, the kind is kept as it is.
				if (comboCounter <= spawningDirectorDisableIfCombosLongerThan || cell.spawnedKinds.Count == 0 || cell.spawnedKinds.Any(k => (k != cell.spawnedKinds.Peek()))) {
					// Priority: forced spawning picks Best, then a bad play after a long combo
					// picks BadExcludingWorst, then near-zero intensity picks Bad, then negative
					// intensity picks Worst; positive intensity leaves the kind unchanged here.
					if (enableForcedSpawning) {
						randomMarbleKind.kind = GetPossibleItemColorForCell(i, j, ItemColorSelectionWay.Best);
					} else if (isBadPlayAfterLongCombo && allowToSpawnWorst) {
						randomMarbleKind.kind = GetPossibleItemColorForCell(i, j, ItemColorSelectionWay.BadExcludingWorst);
					} else if (Math.Abs(HelperIntensity) <= 0.01f) {
						randomMarbleKind.kind = GetPossibleItemColorForCell(i, j, ItemColorSelectionWay.Bad);
					} else if (HelperIntensity < 0f) {
						randomMarbleKind.kind = GetPossibleItemColorForCell(i, j, ItemColorSelectionWay.Worst);
					}
				}
				// Trimming to three before enqueuing keeps at most four past kinds per cell, and
				// Peek in the check above reads the oldest of them.
				while (cell.spawnedKinds.Count > 3) {
					cell.spawnedKinds.Dequeue();
				}
				cell.spawnedKinds.Enqueue(randomMarbleKind.kind);
			}

			RestoreItemsAfterSimulatingDrop();
		}

		private void StashItemsBeforeSimulatingDrop()
		{
			// The buffer is reused across calls and reallocated only when the board dimensions
			// change.
			if (savedCellStates == null || savedCellStates.GetLength(0) != Cells.GetLength(0) || savedCellStates.GetLength(1) != Cells.GetLength(1)) {
				savedCellStates = new SavedCellState[Width, Height];
			}
			for (var i = 0; i < Width; i++) {
				for (var j = 0; j < Height; j++) {
					if (TryGetCell(i, j, out var cell)) {
						var savedCellState = new SavedCellState {
							item = cell.Item,
							state = cell.state,
							timer = cell.timer,
							sideFall = cell.sideFall,
							currentFallSource = cell.currentFallSource
						};
						// Teleport history is taken off the item for the simulation, so
						// ItemRegisterTeleport starts from an empty list, and it is put back on
						// restore.
						if (savedCellState.item != null) {
							savedCellState.teleports = savedCellState.item.teleports;
							savedCellState.item.teleports = null;
						}
						// Only movable mechanics are recorded, because the simulation can carry
						// them away from this cell and restore must find them again.
						if (Mechanics.TryGetValue(cell.Coordinate, out var mech) && !mech.IsFixed) {
							savedCellState.OriginalMechanic = mech;
						}
						savedCellStates[i, j] = savedCellState;
						if (cell.state == CellState.Falling) {
							cell.state = CellState.Idle; // Force item to join the fall. Otherwise big scrap items would not fall.
						}
					}
				}
			}
		}

		private void RestoreItemsAfterSimulatingDrop()
		{
			// Mechanics that drifted are returned in two phases: first parked on a temporary
			// off-board cell, then moved home after every cell has been restored, so no mechanic
			// is placed on a cell that another moved mechanic still holds.
			var tempCells = new List<(Cell tempCell, Cell originalCell)>();
			for (var i = 0; i < Width; i++) {
				for (var j = 0; j < Height; j++) {
					if (TryGetCell(i, j, out var cell)) {
						var savedCellState = savedCellStates[i, j];
						cell.Item = savedCellState.item;
						cell.state = savedCellState.state;
						cell.timer = savedCellState.timer;
						cell.sideFall = savedCellState.sideFall;
						cell.currentFallSource = savedCellState.currentFallSource;
						if (savedCellState.item != null) {
							cell.Item.teleports = savedCellState.teleports;
						}
						if (savedCellState.OriginalMechanic != null) {
							// Find mechanic on a cell where it is now.
							foreach (var (key, value) in Mechanics) {
								// The dictionary is searched by value because the mechanic may now
								// sit under any coordinate key.
								if (value.Equals(savedCellState.OriginalMechanic)) {
									if (key == cell.Coordinate) {
										break; // Good. We don't neeed to do anything.
									}
									// Negating the coordinates gives a temporary cell outside the
									// normal board range.
									var tempCell = new Cell(-cell.X, -cell.Y);
									var tempMechanicMoved = TryMoveMechanicDirectly(GetCell(key), tempCell); // Move the mechanic to a temporary cell.
									tempCells.Add((tempCell, cell)); // Save the temp cell.
									break;
								}
							}
							savedCellState.OriginalMechanic = null;
						}
					}
				}
			}
			foreach (var (tempCell, originalCell) in tempCells) {
				TryMoveMechanicDirectly(tempCell, originalCell); // Move it back now everything else has been returned.
			}
		}

		private void DebugOutputBoardState(string prefix)
		{
			// Prints one row per line, top row first: x empty, a letter per marble kind (kind 1
			// gives a or A, lowercase while falling), ? for random, # for other items, and . for
			// cells that don't exist.
			for (var i = 0; i < Height; i++) {
				string line = "";
				for (var j = 0; j < Width; j++) {
					var cell = Cells[j, i];
					if (CellExists(j, i)) {
						if (cell.Item == null) {
							line += "x";
						} else if (cell.Item.IsMarble) {
							if (cell.state == CellState.Falling) {
								line += (char)('a' + ((int)cell.Item.kind - 1));
							} else {
								line += (char)('A' + ((int)cell.Item.kind - 1));
							}
						} else if (cell.Item.kind == ItemKind.ItemRandom) {
							line += "?";
						} else {
							line += "#";
						}
					} else {
						line += ".";
					}
				}
				System.Console.WriteLine(prefix + line);
			}
		}

		/// <summary>
		/// Tries each distinct allowed kind in the cell: no match makes it bad, a match longer than
		/// three makes it best. A bad kind that also has no nearby same-kind pair is counted as
		/// worst.
		/// </summary>
		private ItemKind GetPossibleItemColorForCell(int x, int y, ItemColorSelectionWay selectionWay)
		{
			Item itemCreatedForChecking = null;
			var checkingXY = new IntVector2(x, y);
			var cell = Cells[x, y];
			// An empty cell gets a temporary item so the match processor has something to test; it
			// is removed again below. An item that already exists is left holding the last kind
			// tested, so callers assign the returned kind afterwards.
			if (cell.Item == null) {
				itemCreatedForChecking = new Item();
				itemCreatedForChecking.kind = ItemKind.ItemRandom;
				cell.Item = itemCreatedForChecking;
			}
			var possibleKinds = new List<ItemKind>();
			var bestKinds = new List<ItemKind>();
			var badKinds = new List<ItemKind>();
			foreach (var tempKind in new HashSet<ItemKind>(allowedItems)) {
				cell.Item.kind = tempKind;
				possibleKinds.Add(tempKind);
				var count = matchProcessor.GetMatchLengthForCell(checkingXY, true);
				if (count == 0) {
					badKinds.Add(tempKind);
				} else if (count > 3) {
					bestKinds.Add(tempKind);
				}
			}
			var worstKinds = new List<ItemKind>();
			foreach (var badKind in badKinds) {
				cell.Item.kind = badKind;
				// Looks for a same-kind pair in a line that starts next to any orthogonal
				// neighbour and points away from it.
				bool plusSignDetected = new List<IntVector2> { 
					checkingXY + IntVector2.Left, checkingXY + IntVector2.Right, 
					checkingXY + IntVector2.Up, checkingXY + IntVector2.Down
				}.Any(
					s => Check(s + IntVector2.Left, s + IntVector2.Left * 2) ||
						 Check(s + IntVector2.Right, s + IntVector2.Right * 2) ||
						 Check(s + IntVector2.Up, s + IntVector2.Up * 2) ||
						 Check(s + IntVector2.Down, s + IntVector2.Down * 2)
				);
				if (!plusSignDetected) {
					// Checks every horizontal and vertical adjacent pair whose first cell lies in
					// the 4x4 window from (x-2, y-2) to (x+1, y+1).
					for (var q = -2; q < 2; q++) {
						for (var r = -2; r < 2; r++) {
							var rightCorner = checkingXY + new IntVector2(q, r);
							plusSignDetected = plusSignDetected ||
								Check(rightCorner, rightCorner + IntVector2.Right) || Check(rightCorner, rightCorner + IntVector2.Down);
						}
					}
				}
				// Finally checks straight pairs two and three cells away in each of the four
				// directions.
				if (!plusSignDetected) {
					plusSignDetected = plusSignDetected ||
						Check(checkingXY + IntVector2.Left * 2, checkingXY + IntVector2.Left * 3) ||
						Check(checkingXY + IntVector2.Right * 2, checkingXY + IntVector2.Right * 3) ||
						Check(checkingXY + IntVector2.Up * 2, checkingXY + IntVector2.Up * 3) ||
						Check(checkingXY + IntVector2.Down * 2, checkingXY + IntVector2.Down * 3);
				}
				if (!plusSignDetected) {
					worstKinds.Add(badKind);
				}
			}
			if (itemCreatedForChecking != null) {
				cell.Item = null;
			}

			var badKindsWithoutWorst = badKinds.Where(bk => !(worstKinds.Contains(bk))).ToList();

			var resultingKind = ItemKind.ItemRandom;
			// Each way falls back when its own list is empty: Best takes a best kind, otherwise a
			// bad kind that isn't worst. Whatever is still unresolved becomes any bad kind, and
			// ItemRandom is returned only when every allowed kind would match.
			if (selectionWay == ItemColorSelectionWay.Best && (bestKinds.Any() || badKindsWithoutWorst.Any())) {
				resultingKind = bestKinds.Any() ? bestKinds.GetRandom() : badKindsWithoutWorst.GetRandom();
			} else if (selectionWay == ItemColorSelectionWay.Worst && worstKinds.Any()) {
				resultingKind = worstKinds.GetRandom();
			} else if (selectionWay == ItemColorSelectionWay.BadExcludingWorst && badKindsWithoutWorst.Any()) {
				resultingKind = badKindsWithoutWorst.GetRandom();
			}
			if (resultingKind == ItemKind.ItemRandom && badKinds.Any()) {
				resultingKind = badKinds.GetRandom();
			}
			return resultingKind;
			// True when both positions hold the kind currently tested in the cell; an empty
			// position never matches.
			bool Check(IntVector2 pos1, IntVector2 pos2) => cell.Item.kind == GetCell(pos1).Item?.kind && cell.Item.kind == GetCell(pos2).Item?.kind;
		}

		/// <summary>
		/// Records each teleport target an item passes. If the item reaches the same target a
		/// second time, it is going round a loop, so that target is turned into a teleport spawner
		/// and added to spawns once, instead of being recorded again.
		/// </summary>
		private void ItemRegisterTeleport(Item item, IntVector2 target)
		{
			if (item.teleports == null) {
				item.teleports = new List<IntVector2>();
			}
			foreach (var t in item.teleports) {
				if (t == target) {
					var cell = GetCell(target);
					if (!cell.teleportSpawner || !spawns.Contains(target)) {
						cell.teleportSpawner = true;
						cell.spawnerOutputSpeed = ItemFallSpeed;
						spawns.Add(target);
					}
					return; // already processed
				}
			}
			item.teleports.Add(target);
		}

		/// <summary>
		/// Fires at most one auto-destroy bonus per call and returns true so the caller can process
		/// the result before the next one. Ice bombs are checked only when no such bonus fired; all
		/// expired ice bombs go off in the same pass and the sound plays once.
		/// </summary>
		private bool PostExplodeAutoBombs()
		{
			for (var i = 0; i < Width; i++) {
				for (var j = 0; j < Height; j++) {
					var cell = Cells[i, j];
					if (cell != null && cell.Item != null && cell.Item.IsBonus) {
						if (cell.Item.autoDestroyBonus) {
							cell.Item.autoDestroyBonus = false;
							if (cell.Item.bigAreaBomb) {
								RunBigAreaBombExplosion(new IntVector2(i, j), null, cell.hasButter);
								cell.Item.bigAreaBomb = false;
							} else {
								FireBonus(new IntVector2(i, j));
							}
							cell.Item.modifier = ModType.None;
							return true;
						}
					}
				}
			}

			var iceIsActivated = false;
			for (var i = 0; i < Width; i++) {
				for (var j = 0; j < Height; j++) {
					var item = Cells[i, j]?.Item;
					// An ice bomb goes off when it has a turn limit and its countdown, decremented
					// in BeginTurn, has reached zero.
					if (item != null && item.turnLimit > 0 && item.iceBomb && item.turnsLeft == 0) {
						FireIceBomb(i, j);
						iceIsActivated = true;
					}
				}
			}
			if (iceIsActivated) {
				Match3GlobalEnvironment.Instance.PlaySound("IceFreezingBomb");
			}
			return false;
		}

		/// <summary>
		/// Walks from pos towards center one cell at a time. A straight step is blocked by a wall;
		/// a diagonal step is blocked only if both L-shaped routes, x then y and y then x, hit a
		/// wall. From (2,3) towards (1,1) it steps diagonally to (1,2), then straight to (1,1), and
		/// returns true.
		/// </summary>
		private bool CheckExplosionWave(IntVector2 pos, IntVector2 center)
		{
			var direction = (center - pos).Sign();
			while (true) {
				if (direction.X == 0) {
					if (direction.Y == 0) {
						return true;
					}
					if (IsWallInDirection(pos, direction.ToDirection())) {
						return false;
					}
				} else {
					var xDir = new IntVector2(direction.X, 0);
					var yDir = new IntVector2(0, direction.Y);
					var r2 = (IsWallInDirection(pos, xDir.ToDirection()) || IsWallInDirection(pos + xDir, yDir.ToDirection())) &&
						(IsWallInDirection(pos, yDir.ToDirection()) || IsWallInDirection(pos + yDir, xDir.ToDirection()));
					if (r2) {
						return false;
					}
				}

				// The position advances one step per iteration and the direction is taken again
				// from the new offset, so it reaches zero at the centre.
				pos += direction;
				direction = (center - pos).Sign();
			}
		}

		private void FireIceBomb(int cx, int cy)
		{
			var cell = Cells[cx, cy];
			// Clearing the turn limit and flag first keeps PostExplodeAutoBombs from firing this
			// bomb again.
			cell.Item.turnLimit = 0;
			cell.Item.turnsLeft = 0;
			cell.Item.iceBomb = false;

			AnimateItem(cell.Item, "IceBombMarble", "Explosion", BoardLayer.AnimatedItems);
			if (cell.Item.widget != null) {
				var capturedItem = cell.Item;
				// The item is captured because cell.Item may have changed by the time the
				// animation stops.
				cell.Item.widget.DefaultAnimation.ScheduleAssuredStopped(() => UnAnimateItem(capturedItem));
			}
			// small explosion
			for (var j = cx - 1; j <= cx + 1; j++) {
				for (var k = cy - 1; k <= cy + 1; k++) {
					if (IsValidCell(j, k)) {
						var cell2 = Cells[j, k];
						if (cell2.blocked == CellBlocker.None || cell2.IsIce) {
							if (CheckExplosionWave(new IntVector2(j, k), new IntVector2(cx, cy))) {
								cell2.blocked = CellBlocker.IceCube3;
								cell2.state = CellState.Idle;
								playIceCubeAppearAnimations = true;
								var sourceCenter = CellCenter(cx, cy);
								var destCenter = CellCenter(j, k);
								// The appear delay grows with distance beyond 50 units at 500
								// units per step: a distance of 150 gives 100/500 + 0.01 = 0.21,
								// and the centre gives 0.01. A cell hit by several bombs keeps the
								// smallest delay.
								var filterDist = (sourceCenter - destCenter).Length;
								filterDist = Math.Max(filterDist - 50, 0);
								var newDelay = (float)((filterDist / 500) + 0.01);
								if (cell2.iceCubeAppearDelay > 0) {
									cell2.iceCubeAppearDelay = Math.Min(cell2.iceCubeAppearDelay, newDelay);
								} else {
									cell2.iceCubeAppearDelay = newDelay;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A cell can move when it is unblocked or only reserved, and any mechanic on it is not
		/// fixed.
		/// </summary>
		private bool CanCellMove(Cell cell) => (cell.blocked == CellBlocker.None || cell.blocked == CellBlocker.Reserved) && 
			(!this.TryFindMechanic(cell.Coordinate, out _, out var mechanic) || !mechanic.IsFixed);

		/// <summary>
		/// With blockIdle set, only cells that have just landed may release their item. A blocker
		/// bomb at full capacity stays put, and without a race resolver reservation always
		/// succeeds.
		/// </summary>
		private bool CanFallFrom(Cell cell, bool blockIdle) =>
			cell is { isSqueezed: false }
				&& CanCellMove(cell)
				&& ((cell.state == CellState.Idle && !blockIdle) || cell.state == CellState.Landed)
				&& cell.Item != null
				&& (cell.Item.kind != ItemKind.ItemBlockerBombKind || cell.Item.blockerBombCollectedItems != BlockerBombCapacity)
				&& cell.lockedFromFallingTimer == 0
				&& (cellRaceResolver?.CanReserve(cell.Coordinate, reserveByCommonContentTag) ?? true);

		private bool CanFallTo(Cell cell) =>
			cell.lockedFromFallingTimer == 0 && CanFallPotentiallyTo(cell) &&
			(cellRaceResolver?.CanReserve(cell.Coordinate, reserveByCommonContentTag) ?? true);

		/// <summary>
		/// True when a cell cannot take a straight fall: it is squeezed, blocked, held by a
		/// tornado, or walled on the side it receives from, which is the reverse of its fall
		/// direction.
		/// </summary>
		private bool StraightFallBlocked(Cell cell) => cell.isSqueezed || cell.blocked != CellBlocker.None || cell.blockedByTornado != 0 ||
													   IsWallInDirection(cell.Coordinate, cell.FallDirection.Inverse());

		/// <summary>
		/// True when something will come straight down out of this cell: an item, a pending lock,
		/// or a spawner that has kinds to spawn.
		/// </summary>
		private bool StraightFallDetected(Cell cell) =>
			cell.Item != null || cell.lockedFromFallingTimer > 0 || (cell.spawner && allowedItems.Count > 0);

		/// <returns>Whether it is not blocked by an item or cell reserving</returns>
		private bool CanSlideToRecursive(IntVector2 pos, int skipTeleports = 0)
		{
			var cell = GetCell(pos);
			foreach (var direction in DirectionHelpers.AllDirections) {
				if (cell.FallSources.Contains(direction)) {
					var posDown = pos + direction.ToIntVector();
					var cellDown = GetCell(posDown);
					if (!StraightFallBlocked(cellDown) && !IsWallInDirection(pos, direction)) {
						if (StraightFallDetected(cellDown)) {
							return false;
						}

						if (!CanSlideToRecursive(posDown, skipTeleports)) {
							return false;
						}
					}
				}
			}
			if (cell.teleportSource != InvalidCell && (skipTeleports & cell.TeleportFlag) == 0) {
				var source = GetCell(cell.teleportSource);
				if (!StraightFallBlocked(source)) {
					if (StraightFallDetected(source)) {
						return false;
					}
					if (!CanSlideToRecursive(cell.teleportSource, skipTeleports | cell.TeleportFlag)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <returns>Whether it is not blocked by an item or cell reserving</returns>
		private bool CanSlideTo(IntVector2 pos)
		{
			// Besides the upstream check, walks downstream along fall directions through empty
			// cells until a wall, the board edge, a blocked cell or an occupied cell. A
			// side-falling item met on the way refuses the slide.
			if (!CanSlideToRecursive(pos)) {
				return false;
			}
			Direction fallDirection;
			Cell cell;
			do {
				fallDirection = GetCell(pos).FallDirection;
				if (IsWallInDirection(pos, fallDirection)) {
					break;
				}
				pos += fallDirection.ToIntVector();
				if (!CellExists(pos)) {
					break;
				}
				cell = GetCell(pos);
				if (StraightFallBlocked(cell)) {
					break;
				}
				if (cell.state == CellState.Falling && cell.Item != null && cell.sideFall != 0) {
					return false;
				}
			} while (cell.Item == null);

			return true;
		}

		private bool SpawnItems(bool noSpecials)
		{
			var anySpawn = false;
			// Spawning needs spawners, at least one allowed kind and no spawn block timer.
			if (spawns != null && allowedItems.Count > 0 && blockSpawnTimer == 0) {
				// check for anything blocking the way of the fall
				foreach (var spawnPosition in spawns) {
					var cell = GetCell(spawnPosition);
					var dir = cell.FallDirection.Inverse();
					var canFallTo = CanFallTo(cell);
					if (Match3GlobalEnvironment.Instance.Config.IsHardWallBlocksSpawner && IsHardWallInDirection(cell.Coordinate, dir)) {
						canFallTo = false;
					}
					// While an idle-falling lock is active only teleport spawners may still
					// output.
					if (canFallTo && (cell.lockedFromIdleFallingTimer == 0 || cell.teleportSpawner)) {
						Item item;
						// The order is a custom sequence (skipped when noSpecials), then a
						// directed item (skipped in test mode), then a random item.
						if (noSpecials || !TrySpawnCustom(spawnPosition, out item)) {
							if (isTestMode || !TrySpawnDirectedItem(spawnPosition, out item)) {
								var previousSpawnKind = ItemKind.None;
								// The kind repeated by the last two spawns is passed on, for
								// example A then A gives A; otherwise None is passed.
								if (cell.previousSpawn1 == cell.previousSpawn2) {
									previousSpawnKind = cell.previousSpawn1;
								}

								item = GenerateRandomItem(noSpecials, previousSpawnKind, allowStonesSpawnEverywhere || cell.cornerstoneSpawner);
								if (item.IsMarble && item.modifier != ModType.MysteryBag) {
									item.defaultGeneratedKind = item.kind; // Item is now safe for real spawning.
								}
							}
						}
						var allowPreventingMatchesDuringFinalCascade = Match3GlobalEnvironment.Instance.FinalCascadeConfig.FinalCascadeSettings.PreventMatchesDuringFinalCascade;
						// During the final cascade, when preventing matches is enabled, marbles
						// and bonuses are spawned as random kind.
						if (FinalCascadeActive && allowPreventingMatchesDuringFinalCascade) {
							if (item.IsMarble || item.IsBonusOrFlash) {
								item.kind = ItemKind.ItemRandom;
							}
						}
						// Trash kinds are turned into chip mechanics; on success the item becomes
						// the one the chip placed in the cell.
						if (item.kind.IsTrash()) {
							var trashExtra = new TrashExtra(item.kind.GetTrashLevel());
							IChip chip;
							if (MechanicFactory.TryCreate(mechanicsContainer, trashExtra, out chip) &&
								TrySetupChip(cell.Coordinate, chip, item.kind, trashExtra)) {
								cell.Extras.Add(trashExtra);
								item = cell.Item;
							}
						} else if (Chips.TryGetValue(cell.Coordinate, out var chip)) {
							if (chip is IMovingHardTrash movingHardTrash) movingHardTrashManager?.Register(movingHardTrash);
						}

						item.spawnedByCustomSpawner = !cell.teleportSpawner;
						item.fallingSpeed = cell.spawnerOutputSpeed;
						cell.Item = item;
						// Shifts the two-entry spawn history used by the repeat check above.
						cell.previousSpawn2 = cell.previousSpawn1;
						cell.previousSpawn1 = cell.Item.defaultGeneratedKind;
						if (item.IsBonusOrFlash) {
							OnBonusSpawned?.Invoke(item);
						}
						SetFallingState(cell, SetFallingStateAniMode.Force);
						cell.sideFall = 0;
						// when item falling in next cell it should be shown falling from spawn point
						cell.currentFallSource = dir;
						// The first spawn after BeginTurn starts the combo chain at zero.
						if (comboCounter == -1) {
							// mark the first falling, newly spawned item as a start of the combo chain
							comboCounter = 0;
						}
						anySpawn = true;
					}

					// A blocked spawner that is not mid-fall goes back to the default output
					// speed.
					if (!canFallTo && cell.state != CellState.Falling) {
						cell.spawnerOutputSpeed = ItemFallSpeed;
					}
				}
			}
			return anySpawn;
		}

		private bool TrySpawnDirectedItem(IntVector2 c, out Item item)
		{
			item = null;
			return false;
		}
		private bool TrySpawnCustom(IntVector2 cellPosition, out Item item)
		{
			item = null;
			var cell = GetCell(cellPosition);
			// Each call advances the cell's spawn sequence, so an empty or None entry still uses
			// up its slot and makes the caller fall back to a random item.
			if (!(cell.SpawnIterator?.MoveNext() ?? false))
				return false;
			var spawn = cell.SpawnIterator.Current;
			if (spawn == null || spawn.TryGetItem(out ItemKind kind) && kind == ItemKind.None)
				return false;
			if (spawn.TryGetItem(out ItemKind spawnKind)) {
				if (spawnKind.IsRandomGroup()) {
					// A random group kind with no replacement set up produces nothing from this
					// slot.
					if (!randomGroupReplacements.TryGetValue(spawnKind, out var groupReplacement))
						return false;
					spawnKind = groupReplacement;
				}
				item = new Item { kind = spawnKind };
				if (item.kind == ItemKind.ItemCornerstoneKind && SpawnMoreStones > 0) {
					SpawnMoreStones--;
				}
			} else {
				if (spawn.TryCreateExtra(out var extra)) {
					var extras = new List<ICellExtraData> { extra };
					// An extra that is neither a blocker nor a chip gives no item. Only the first
					// mechanic description is set up; more trigger a warning.
					if (TryCreateBlockers(cell.Coordinate, extras, out var blockerDescriptions)) {
						if (blockerDescriptions.Count > 1) {
							Log.Instance.Warning("Too many mechanics created");
						}
						if (TrySetupBlocker(blockerDescriptions[0])) {
							cell.Extras.Add(blockerDescriptions[0].ExtraData);
							item = cell.Item;
						}
					} else if (TryCreateChips(cell.Coordinate, extras, out var chipDescriptions)) {
						if (chipDescriptions.Count > 1) {
							Log.Instance.Warning("Too many mechanics created");
						}
						if (TrySetupChip(chipDescriptions[0])) {
							cell.Extras.Add(chipDescriptions[0].ExtraData);
							item = cell.Item;
						}
					}
				}
			}
			if (item == null)
				return false;
			cell.SpawnedCustom?.Invoke();
			return true;
		}

		/// <summary>
		/// The mode only chooses the animation; the cell always ends up Falling with its timer
		/// reset.
		/// </summary>
		private void SetFallingState(Cell cell, SetFallingStateAniMode mode = SetFallingStateAniMode.Default)
		{
			if (mode != SetFallingStateAniMode.None && (cell.state != CellState.Falling || mode == SetFallingStateAniMode.Force) && cell.Item != null) {
				// Items leaving a spawner or a teleport exit drop their current animation, and
				// both teleport ends open their visuals unless the board is filling.
				if (cell.spawner || CellExists(cell.teleportSource)) {
					if (cell.Item.widget != null && CanOverrideAnimation(cell.Item)) {
						UnAnimateItem(cell.Item);
					}
					if (CellExists(cell.teleportSource) && !filling) {
						cell.teleportVisualExit?.Open();
						GetCell(cell.teleportSource).teleportVisualEnter?.Open();
					}
				} else if (CellExists(cell.teleportTarget)) {
					if (IsItemAnimateFalling(cell.Item)) {
						// exclude wraps related cells may be falling to other side
						AnimateItem(cell.Item, Board.GetItemAnimationWidgetId(cell.Item.kind), "FlyCancel", BoardLayer.FallingItems);
					}
				} else {
					if (!IsItemAnimateFalling(cell.Item)) {
						if (CanOverrideAnimation(cell.Item)) {
							CheckMechanicFreezesContent(cell, out var isHellCageFrozen, out var isCellHidden);
							if (!isCellHidden && !cell.isLockedByLongboard) {
								AnimateItem(cell.Item, Board.GetItemAnimationWidgetId(cell.Item.kind), "Fall", BoardLayer.FallingItems);
								// If animation happens to be extremely fast, item could be removed before first "Fall" frame is rendered.
								// Protect against that.
								// Advance animation by model update and removal skipping 2 renders.
								if (cell.Item.widget != null) {
									// The fall animation is paused and two frames are skipped, so
									// at least one Fall frame is shown before a fast fall can
									// remove the item.
									cell.Item.widget.AnimationSpeed = 0;
									cell.Item.fallAnimationSkipFrames = 2;
								} else if (Chips.TryGetValue(cell.Coordinate, out var chip)) {
									chip.Animator.Speed = 0;
									cell.Item.fallAnimationSkipFrames = 2;
								}
							}
						}
					}
				}
			}
			cell.state = CellState.Falling;
			cell.timer = 0;
		}

		/// <summary>
		/// Runs a full dummy turn that neither counts as a move nor decrements turn limits; it does
		/// nothing while controls are locked.
		/// </summary>
		public void ProcessTurnByCheatAction()
		{
			if (LockControl() || IsLockedByGameScreenAnimation) {
				return;
			}

			BeginTurn(true);
			EndTurn();
		}

		/// <summary>
		/// A dummy turn (dontTakeTurn) leaves TurnsMade, the helper reweighting and item countdowns
		/// alone, and fires OnBeginDummyTurn instead of OnBeginTurn.
		/// </summary>
		public void BeginTurn(bool dontTakeTurn = false, HashSet<TurnEvent> events = null)
		{
			if (!dontTakeTurn) {
				TurnsMade++;
				allowedItemsReweightedByHelper = null;
			}
			// A board with exactly one available move counts towards LackOfMovesCount.
			if (AvailableMovesCount() == 1) {
				LackOfMovesCount++;
			}
			// The compliment routine gets the previous turn's combo count, which comboCounter is
			// about to be reset from.
			Frame.Tasks.Add(ShowMatchesComplimentRoutine(comboCounter));
			// Compared later by ReplaceRandomKindItemsWithColoredItems to spot a long combo that
			// has cleared many items.
			itemsOnBoardBeforeCurrentTurnCount = EnumerateCells().Count(c => c.Item != null);
			dummyTurn = dontTakeTurn;
			chainReactionCounter = 0;
			AtLeastOneTurnMade = true;
			processingTurn = true;
			desertPieceDestroyed = dontTakeTurn;
			// -1 means no spawn yet this turn; SpawnItems sets it to 0 on the first spawn.
			comboCounter = -1;
			comboMarbleCounter = 0;
			movesFinder.Reset();
			spawnedTimeBonus = false;
			waveTimer = null;
			TurnEvents = events ?? new HashSet<TurnEvent>();

			// Cells that tornados stood on before are released from their tornado block.
			foreach (var tornado in tornados) {
				if (CellExists(tornado.previousCell)) {
					Cells[tornado.previousCell.X, tornado.previousCell.Y].blockedByTornado = 0;
				}
			}
			if (!dontTakeTurn) {
				for (var i = 0; i < Width; i++) {
					for (var j = 0; j < Height; j++) {
						var cell = Cells[i, j];
						if (cell != null && cell.Item != null &&
							cell.Item.turnLimit > 0 &&
							cell.Item.turnsLeft > 0) {
							cell.Item.turnsLeft--;
						}
					}
				}

				OnBeginTurn?.Invoke();
			} else {
				OnBeginDummyTurn?.Invoke();
			}
		}
	}
}
