/*
 * Resolves the side effects of matches and spawned projectiles on the board: it scores bonus-spawn
 * areas, staggers the flight delays of matched marbles, and fires leftover bonuses in a fixed
 * order until none react. It also sorts candidate cells for a spawned projectile into priority
 * buckets, each entry carrying its Manhattan distance from the source. When a spawned or flying
 * object lands, it updates goal counters and places trash or pads. Target selection and landing
 * share reservations in cellRaceResolver under the common-spawn and underlay-spawn tags, and
 * landing frees the reservation taken during selection. The counter callbacks share one signature,
 * so any of them can stand where another is expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using CollectionExtensions = Match3.Game.Extensions.CollectionExtensions;
using IntVector2 = Lime.IntVector2;
using Toolbox = Lime.Toolbox;
using SpawnKind = Match3.Game.Common.Extra.EntriesDescription.SpawnKind;

namespace Match3.Game {
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, Match3.Game.Common.Components.IMatch3EventReactionStrategy.IEnvironment {
		/// <summary>
		/// Marks each cell of m as spawning a bonus at spawnPoint and scores every distinct cell of
		/// the matches that pass through those cells. usedInBonusSpawn stops a match from being
		/// counted again by a later call, and the set removes cells shared by crossing matches. For
		/// example, a horizontal 3 and a vertical 3 that cross in one cell score 5 cells.
		/// </summary>
		private void BreakAreaForBonusSpawn(MatchRec m, IntVector2 spawnPoint, ref MatchedCell[,] matchesMap) {
			var cellsCountToCountScoreBy = new HashSet<IntVector2>();
			foreach (var mCoord in m.Cells) {
				// Only the cells of m itself get spawnsBonus; cells reached through other matches
				// are scored but not marked.
				matchesMap[mCoord.X, mCoord.Y].spawnsBonus = spawnPoint;
				foreach (var orphan in matchesMap[mCoord.X, mCoord.Y].matches) {
					if (orphan.usedInBonusSpawn)
						continue;

					orphan.usedInBonusSpawn = true;
					foreach (var cell in orphan.Cells) {
						cellsCountToCountScoreBy.Add(cell);
					}
				}
			}

			AddScoreByMarbleCount(spawnPoint.X, spawnPoint.Y, cellsCountToCountScoreBy.Count, m.color);
		}

		/// <summary>
		/// Walks the match rectangle from the bottom row (rb.Y) up to the top row, left to right,
		/// giving each qualifying marble a rising delay. Within a row the delay grows by
		/// delayIncrementForRow per marble, and after every row, even an empty one, it grows by
		/// delayIncrementForCol. With 3 marbles in each of 2 rows, a row step of 0.1 and a column
		/// step of 0.5, the delays are 0, 0.1, 0.2, then 0.8, 0.9, 1.0.
		/// </summary>
		private void MakeMarblesFlyUpMark(MatchRec match, float delayIncrementForCol, float delayIncrementForRow, DamageReason damageReason, Lime.Widget marbleFlyingContainer, IntVector2 ignoredCellForCrossMatch, ref bool isMarbleFlyingContainerUsed) {
			var marlbeFlyingToGoalDelay = 0.0f;
			for (var y = match.rb.Y; y >= match.lt.Y; --y) {
				for (var x = match.lt.X; x <= match.rb.X; ++x) {
					var cell = GetCell(new IntVector2(x, y));
					if (cell.state == CellState.Dying)
						continue;
					if (cell.ContainsDamage(damageReason))
						continue;

					if (cell.Item == null) {
						continue;
					}
					// Skipping the shared cell of a cross match keeps it from getting a second
					// delay when the crossing match is also walked.
					if (cell.Position == ignoredCellForCrossMatch) {
						continue;
					}
					if (!cell.Item.IsMarble) {
						continue;
					}

					cell.Item.marlbeFlyingToGoalDelay = marlbeFlyingToGoalDelay;
					cell.Item.marbleFlyingContainer = marbleFlyingContainer;
					marlbeFlyingToGoalDelay += delayIncrementForRow;
					// This flag is only ever set to true here, so the caller must start it at
					// false to learn whether any marble used the container.
					isMarbleFlyingContainerUsed = true;
				}
				marlbeFlyingToGoalDelay += delayIncrementForCol;
			}
		}
		
		/// <summary>
		/// Uses the same walk and filters as MakeMarblesFlyUpRow's sibling above but with a single
		/// step and no per-row bump. Because the delay is passed by ref, calls for several matches
		/// continue one shared sequence.
		/// </summary>
		private void MakeMarblesFlyUpRow(MatchRec match, float delayIncrement, ref float marbleFlyingToGoalDelay, DamageReason damageReason, Lime.Widget marbleFlyingContainer, IntVector2 ignoredCellForCrossMatch, ref bool isMarbleFlyingContainerUsed) {
			for (var y = match.rb.Y; y >= match.lt.Y; --y) {
				for (var x = match.lt.X; x <= match.rb.X; ++x) {
					var cell = GetCell(new IntVector2(x, y));
					if (cell.state == CellState.Dying) {
						continue;
					}
					if (cell.ContainsDamage(damageReason)) {
						continue;
					}
					if (cell.Item == null) {
						continue;
					}
					if (cell.Position == ignoredCellForCrossMatch) {
						continue;
					}
					if (!cell.Item.IsMarble) {
						continue;
					}

					cell.Item.marlbeFlyingToGoalDelay = marbleFlyingToGoalDelay;
					cell.Item.marbleFlyingContainer = marbleFlyingContainer;
					marbleFlyingToGoalDelay += delayIncrement;
					isMarbleFlyingContainerUsed = true;
				}
			}
		}

		private void AddMatch(ref List<MatchRec> matches, IntVector2 lhs, IntVector2 rhs) {
			// The match color is read from the lhs end only.
			Toolbox.CreateListAndAdd(ref matches, new MatchRec(lhs, rhs, GetColorSafe(lhs)));
		}

		private void AcceptBonusPitchIndex(INumberAcceptor acceptor) {
			acceptor.Number = bonusPitchIndex;
		}

		/// <summary>
		/// Each fired line bomb raises the pitch index and restarts the pitch timer at 0.5. A
		/// direction with X == 0 counts as vertical and picks the vertical animation.
		/// </summary>
		private void OnLineBombFired(IntVector2 dir) {
			ExplodedLineBombs += 1;
			bonusPitchIndex += 1;
			bonusPitchTimer = 0.5f;
			FireBoardAnimation(dir.X == 0 ? "LineBonusVertical" : "LineBonusHorizontal", 0.1f, false);
		}
		
		/// <summary>
		/// Coroutine that fires the remaining bonuses in the order flash, kites, area bombs, line
		/// bombs. In smart mode, whenever a stage reports through its callback that it handled
		/// something, the pass restarts from flash, so bonuses made by explosions are fired in
		/// priority order; it ends only after a full pass handles nothing. With semiSmart, one pass
		/// runs through all four stages and then stops.
		/// </summary>
		public IEnumerator<object> HandleBonusesSmart(bool semiSmart = false, bool skipWaiting = false) {
			var isBonusesHandled = false;
			while (true) {
				yield return FireRemainingFlashBonuses(() => isBonusesHandled = true, skipWaiting);
				if (isBonusesHandled && !semiSmart) {
					isBonusesHandled = false;
					continue;
				}
				yield return FireRemainingKites(() => isBonusesHandled = true, skipWaiting);
				if (isBonusesHandled && !semiSmart) {
					isBonusesHandled = false;
					continue;
				}
				yield return FireRemainingAreaBombs(() => isBonusesHandled = true, skipWaiting);
				if (isBonusesHandled && !semiSmart) {
					isBonusesHandled = false;
					continue;
				}
				yield return FireRemainingLineBombs(() => isBonusesHandled = true, skipWaiting);
				if (isBonusesHandled && !semiSmart) {
					isBonusesHandled = false;
					continue;
				}
				yield break;
			}
		}

		/// <summary>
		/// Mechanics without their own goal type never count as goal mechanics.
		/// </summary>
		private bool IsGoalMechanic(IMechanic mechanic) {
			if (mechanic.OwnGoalType.HasValue) {
				return ContainsGoal.Invoke(mechanic.OwnGoalType.Value);
			}
			return false;
		}

		/// <summary>
		/// A spawn under the source short-circuits every other test. Otherwise the candidate is
		/// rejected if it is the source cell, is locked by a longboard, has a bubble underlay,
		/// holds any listed content type, cannot be reserved with the common spawn tag, or is kept
		/// from falling by dying mechanics.
		/// </summary>
		private bool IsCandidate(Cell candidate, IntVector2 sourcePosition, IMechanicPart projectile, Cell sourceCell) {
			if (IsSpawnUnderSource(candidate, projectile, sourceCell)) {
				return true;
			}
			if (candidate.Coordinate == sourcePosition || candidate.isLockedByLongboard) {
				return false;
			}
			if (Underlays.TryGetValue(candidate.Coordinate, out var underlays) && underlays.Any(MechanicFactory.IsBubble)) {
				return false;
			}
			if (MechanicFactory.IsPlague(candidate.Content)
			    || MechanicFactory.IsPadPack(candidate.Content)
			    || MechanicFactory.IsTrashPack(candidate.Content)
			    || MechanicFactory.IsCoverFold(candidate.Content)
			    || MechanicFactory.IsBubblePack(candidate.Content)
			    || MechanicFactory.IsMatchAround(candidate.Content)
			    || MechanicFactory.IsHoodedQuadSlices(candidate.Content)
			    || MechanicFactory.IsColorQuadSlices(candidate.Content)
			    || MechanicFactory.IsInfinitySlices(candidate.Content)
			    || MechanicFactory.IsHardQuadSlices(candidate.Content)
			    || MechanicFactory.IsSyncLinkedBrick(candidate.Content)
			    || MechanicFactory.IsMarbleDamager(candidate.Content)
			    || !cellRaceResolver.CanReserve(candidate.Coordinate, reserveByCommonSpawnTag)) {
				return false;
			}
			return !IsLockedFromFallingByDyingMechanics(candidate.Coordinate);
		}

		private bool IsSpawnUnderSource(Cell candidate, IMechanicPart projectile, Cell sourceCell) {
			// True only when the projectile allows it, the mechanic covering the candidate is
			// anchored at the source cell, and that mechanic is at level 0.
			return projectile.AllowSpawnUnderSource
			       && TryFindMechanic(candidate.Coordinate, out var mechanicPosition, out var mechanic)
			       && mechanicPosition == sourceCell.Coordinate
			       && ((IMechanicTarget)mechanic).Level == 0;
		}

		private bool IsPriorityCandidate(Cell candidate, IntVector2 sourcePosition, IMechanicPart projectile, Cell sourceCell) {
			// Because && binds tighter than ||, a cell that is reservable under the source
			// qualifies on that alone. Any other cell must pass every check in the && chain.
			return IsReservableUnderSource(candidate, projectile, sourceCell)
			       || candidate.Coordinate != sourcePosition
			       && candidate.blocked == CellBlocker.None
			       && !candidate.isLockedByLongboard
			       && !candidate.IsGalantine
			       && !IsLockedFromFallingByDyingMechanics(candidate.Coordinate)
			       && cellRaceResolver.CanReserve(candidate.Coordinate, reserveByCommonSpawnTag);
		}

		private bool IsReservableUnderSource(Cell candidate, IMechanicPart projectile, Cell sourceCell) {
			// Adds two checks to the under-source test: the candidate must be reservable with the
			// common spawn tag, and the anchor must not be reserved by a moving walker.
			return projectile.AllowSpawnUnderSource
			       && TryFindMechanic(candidate.Coordinate, out var mechanicPosition, out var mechanic)
			       && mechanicPosition == sourceCell.Coordinate
			       && ((IMechanicTarget)mechanic).Level == 0
			       && cellRaceResolver.CanReserve(candidate.Coordinate, reserveByCommonSpawnTag)
			       && !cellRaceResolver.IsReservedBy(mechanicPosition, reserveByWalkerMovingTag);
		}

		/// <summary>
		/// Appends each accepted target to at most one bucket of the caller's dictionary, which is
		/// never cleared here. Targets are dropped if they have no cell, fail IsPriorityCandidate,
		/// carry a blocker above interaction layer 2, hold a cornerstone, hold a chip on a higher
		/// layer than the spawn kind, or hold an item that is not trash, a marble, a bonus or a
		/// flash.
		/// </summary>
		private void CollectSpawnTargetsByPriority(List<IntVector2> spawnTargets, IntVector2 sourcePosition, bool isSpawnKindWrapper, int spawnKindInteractionLayer, IMechanicPart projectile, Cell sourceCell, Dictionary<SpawnPriorityType, List<(IntVector2 Coordinate, int Distance)>> selectedCellsBySpawnPriority) {
			foreach (var spawnTarget in spawnTargets) {
				if (!TryGetCell(spawnTarget, out Cell candidate) || !IsPriorityCandidate(candidate, sourcePosition, projectile, sourceCell)) {
					continue;
				}
				
				// Distance is Manhattan from the source. A source at (2,3) and a target at (4,1)
				// give 2 + 2 = 4.
				var cellAndDistanceTuple = (candidate.Coordinate, (spawnTarget - sourcePosition).ManhattanLength());

				if (TryFindBlocker(candidate.Coordinate, out var _, out var blockerMechanic)) {
					// For wrapper spawn kinds, a blocker on the source cell itself is never
					// bucketed. That cell can only get this far through the under-source rule.
					if (blockerMechanic.InteractionLayer <= 2 && (!isSpawnKindWrapper || spawnTarget != sourcePosition)) {
						// A blocker counts as a goal blocker if it, or any underlay on the same
						// cell, is a goal mechanic.
						if (IsGoalMechanic(blockerMechanic) || (Underlays.TryGetValue(candidate.Coordinate, out var underlay) && underlay.Any(IsGoalMechanic))) {
							selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.GoalBlockersCells, cellAndDistanceTuple);
						} else {
							selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.NoneGoalBlockersCells, cellAndDistanceTuple);
						}
					}
				} else if (candidate.Item == null) {
					selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.EmptyOrWithButterCells, cellAndDistanceTuple);
				} else if (candidate.Item.kind != ItemKind.ItemCornerstoneKind) {
					// A chip is bucketed only when the spawn kind's interaction layer is at least
					// the chip's.
					if (!TryFindChip(candidate.Position, out var _, out var chipMechanic) || spawnKindInteractionLayer >= chipMechanic.InteractionLayer) {
						var cellContainsTrash = MechanicFactory.IsTrash(candidate.Content);
						var cellContainsHardTrash = MechanicFactory.IsHardTrash(candidate.Content);
						var cellContainsMovingHardTrash = MechanicFactory.IsMovingHardTrash(candidate.Content);
						var cellContainsInnateTrashLevelOne = MechanicFactory.IsTrashInnateLevelOne(candidate.Content);
						var cellContainsInnateTrashLevelTwo = MechanicFactory.IsTrashInnateLevelTwo(candidate.Content);

						var isAnyTrash = cellContainsTrash
						                 || cellContainsHardTrash
						                 || cellContainsMovingHardTrash
						                 || cellContainsInnateTrashLevelOne
						                 || cellContainsInnateTrashLevelTwo;
						
						if (isAnyTrash || candidate.Item.IsMarble) {
							// Trash types are checked before marbles, so a marble cell that also
							// holds trash is bucketed as trash. A goal marble wins over butter,
							// and butter wins over a plain marble.
							if (cellContainsTrash || cellContainsInnateTrashLevelOne || cellContainsInnateTrashLevelTwo) {
								selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.TrashCells,  cellAndDistanceTuple);
							} else if (cellContainsHardTrash) {
								selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.HardTrashCells, cellAndDistanceTuple);
							} else if (cellContainsMovingHardTrash) {
								selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.MovingHardTrashCells, cellAndDistanceTuple);
							} else if (candidate.Item.IsMarble && ContainsGoal.Invoke(BoardGoal.GetGoalType(candidate.Item.kind))) {
								selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.GoalItemsCells, cellAndDistanceTuple);
							} else if (candidate.hasButter) {
								selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.EmptyOrWithButterCells, cellAndDistanceTuple);
							} else {
								selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.NoneGoalItemsCells, cellAndDistanceTuple);
							}
						} else if (candidate.Item.IsBonusOrFlash) {
							// Any other bonus or flash kind falls back to the non-goal items
							// bucket.
							var bonusSpawnPriorityType = candidate.Item.kind switch {
								ItemKind.Kite                => SpawnPriorityType.KiteBonusCells,
								ItemKind.AreaBomb            => SpawnPriorityType.BombBonusCells,
								ItemKind.HorizontalBomb      => SpawnPriorityType.LineBonusCells,
								ItemKind.VerticalBomb        => SpawnPriorityType.LineBonusCells,
								ItemKind.ItemFlashBombKind   => SpawnPriorityType.FlashBonusCells,
								_ => SpawnPriorityType.NoneGoalItemsCells
							};
							
							selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(bonusSpawnPriorityType, cellAndDistanceTuple);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each of these counter callbacks acts only when the object flies to the goal and the goal
		/// exists. spawnKind is ignored.
		/// </summary>
		private void CountRemovedTrash(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (!flyToGoal)
				return;
			if (!hasGoal)
				return;
			RemovedTrashCount += 1;
		}

		private void CountRemovedTrashInnateLevelOne(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (!flyToGoal)
				return;
			if (!hasGoal)
				return;
			RemovedTrashInnateLevelOneCount += 1;
		}

		private void CountRemovedTrashInnateLevelTwo(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (!flyToGoal)
				return;
			if (!hasGoal)
				return;
			RemovedTrashInnateLevelTwoCount += 1;
		}

		private void CountRemovedHardTrash(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (!flyToGoal)
				return;
			if (!hasGoal)
				return;
			RemovedHardTrashCount += 1;
		}

		/// <summary>
		/// Returns one stashed pad goal under the same two conditions.
		/// </summary>
		private void UnstashPadGoal(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (flyToGoal && hasGoal) {
				UnstashGoal(GoalType.Pad, 1);
			}
		}

		private void UnstashBubbleGoal(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (flyToGoal && hasGoal) {
				UnstashGoal(GoalType.Bubble, 1);
			}
		}

		/// <summary>
		/// Uses spawnKind.Id and checks the goal per type with ContainsGoal, while hasGoal is
		/// ignored. When the object does not fly to the goal, only Plague has an effect, and it
		/// stashes one plague goal.
		/// </summary>
		private void CountSpawnKindFlyEnd(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (spawnKind == null) {
				return;
			}

			if (!flyToGoal) {
				if (spawnKind.Id == "Plague") {
					StashGoal(GoalType.Plague, 1);
				}
				return;
			}

			// Each named id bumps its own counter only if that goal exists, then returns without
			// the item path below.
			switch (spawnKind.Id) {
				case "GravityCap": {
					if (ContainsGoal.Invoke(GoalType.GravityCap)) {
						RemovedGravityCapCount += 1;
					}
					return;
				}
				case "TrashInnateLevelOne": {
					if (ContainsGoal.Invoke(GoalType.TrashInnateLevelOne)) {
						RemovedTrashInnateLevelOneCount += 1;
					}
					return;
				}
				case "TrashInnateLevelTwo": {
					if (ContainsGoal.Invoke(GoalType.TrashInnateLevelTwo)) {
						RemovedTrashInnateLevelTwoCount += 1;
					}
					return;
				}
				case "Trash": {
					if (ContainsGoal.Invoke(GoalType.Trash)) {
						RemovedTrashCount += 1;
					}
					return;
				}
				case "HardTrash": {
					if (ContainsGoal.Invoke(GoalType.HardTrash)) {
						RemovedHardTrashCount += 1;
					}
					return;
				}
				case "MovingHardTrash": {
					if (ContainsGoal.Invoke(GoalType.MovingHardTrash)) {
						RemovedMovingHardTrashCount += 1;
					}
					return;
				}
			}

			// Spawn kinds that map to no item kind count nothing.
			if (!spawnKind.TryGetItem(out ItemKind itemKind))
				return;
			// A random-group kind counts as its chosen replacement marble. If no replacement is
			// recorded, nothing is counted.
			if (itemKind.IsRandomGroup()) {
				if (randomGroupReplacements.TryGetValue(itemKind, out var itemKindReplacement)) {
					UnstashMarble(itemKindReplacement);
				}
			} else if (itemKind.IsMarble()) {
				UnstashMarble(itemKind);
			} else {
				// Bombs, kites and flashes are counted only when the matching bonus goal exists.
				// Other item kinds are ignored.
				switch (itemKind) {
					case ItemKind.VerticalBomb:
					case ItemKind.HorizontalBomb: {
						if (ContainsGoal.Invoke(GoalType.BonusLine)) {
							ExplodedLineBombs += 1;
						}
						break;
					}
					case ItemKind.AreaBomb: {
						if (ContainsGoal.Invoke(GoalType.BonusBomb)) {
							ExplodedAreaBombs += 1;
						}
						break;
					}
					case ItemKind.Kite: {
						if (ContainsGoal.Invoke(GoalType.BonusKite)) {
							ExplodedKites += 1;
						}
						break;
					}
					case ItemKind.ItemFlashBombKind: {
						if (ContainsGoal.Invoke(GoalType.BonusLightning)) {
							ExplodedLightningBombs += 1;
						}
						break;
					}
				}
			}
		}

		private void UnstashMarble(ItemKind itemKind) {
			// The slot is the kind's numeric value minus 1, so kind 1 maps to slot 0. Kinds past
			// the end of MatchedMarbles are not counted.
			var marbleIndex = (int)itemKind - 1;
			if (marbleIndex < MatchedMarbles.Length && ContainsGoal.Invoke(BoardGoal.GetGoalType(itemKind))) {
				MatchedMarbles[marbleIndex]++;
			}
		}

		private void CountCollectedInfinitySlices(bool flyToGoal, bool hasGoal, SpawnKind spawnKind) {
			if (!flyToGoal)
				return;
			if (!hasGoal)
				return;
			CollectedInfinitySlicesCount += 1;
		}

		/// <summary>
		/// If the position is null or has no cell, it returns without freeing the common spawn
		/// reservation. When the cell is dying or blocked, it keeps the reservation and defers the
		/// work to a task. The task polls every frame until the cell is free, then frees the
		/// reservation and turns the item into trash.
		/// </summary>
		private void HandleTrashResult(IntVector2? cellPosition, SpawnKind spawnKind) {
			var isGoal = ContainsGoal.Invoke(GoalType.Trash);
			if (cellPosition == null || !TryGetCell(cellPosition.Value, out var cell)) {
				return;
			}

			if (cell.IsDying || cell.blocked != CellBlocker.None) {
				// The local coroutine captures cell, so it keeps watching the same cell after this
				// method returns.
				tasks.Add(Wnd, null);

				IEnumerator<object> Wnd() {
					while (cell.blocked != CellBlocker.None || cell.IsDying) {
						yield return null;
					}
					
					cellRaceResolver.Free(cell.Coordinate, reserveByCommonSpawnTag);

					ReplaceItemKind(cell, ItemKind.ItemTrash1Kind);
				}
				return;
			}
			
			// On a ready cell, the reservation is freed and the trash placed at once.
			cellRaceResolver.Free(cell.Coordinate, reserveByCommonSpawnTag);

			ReplaceItemKind(cell, ItemKind.ItemTrash1Kind);
		}

		/// <summary>
		/// A new pad starts at level 1. If a pad already exists and the Pad type is available, the
		/// method gives up when that pad is at HitCount, when stacking is off in the config, or
		/// when removing it fails. Otherwise the old pad is replaced by one at its level + 1, so
		/// level 1 with HitCount 3 becomes level 2.
		/// </summary>
		private void HandlePadResult(IntVector2? cellPosition, SpawnKind spawnKind) {
			if (cellPosition == null || !TryGetCell(cellPosition.Value, out var cell)) {
				return;
			}
			
			var currentTargetUnderlayState = 1;
			if (Underlays.TryGetValue(cell.Coordinate, out var underlays)) {
				var existingPad = underlays.Find(MechanicFactory.IsPad);
				if (existingPad != null && MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById("Pad", out var padMechanicType)) {
					if (((IMechanicTarget)existingPad).Level == padMechanicType.HitCount
					    || !Match3GlobalEnvironment.Instance.Config.IsPadStackingByPadPackSpawn 
					    || !TryRemoveUnderlay(cell.Coordinate, existingPad, true)) 
					{
						DropUnderlayReservationTag(cell);
						return;
					}

					currentTargetUnderlayState = ((IMechanicTarget)existingPad).Level + 1;
				}
			}
			
			var padExtra = new PadExtra(currentTargetUnderlayState);
			// The extra is recorded on the cell only when both creating the pad and attaching it
			// as an underlay succeed.
			if (MechanicFactory.TryCreate(mechanicsContainer, padExtra, out IPad o) && TrySetupUnderlay(cell.Coordinate, o)) {
				cell.Extras.Add(padExtra);
				o.Show();
			}
			
			// This runs whether or not a pad was placed, so each landing that reaches a cell
			// releases its reservation.
			DropUnderlayReservationTag(cell);
		}

		/// <summary>
		/// Returns one stashed pad goal and frees the underlay-spawn reservation. Callers therefore
		/// unstash a pad goal even on the paths where no pad was placed.
		/// </summary>
		private void DropUnderlayReservationTag(Cell cell) {
			UnstashGoal(GoalType.Pad, 1);
			
			cellRaceResolver.Free(cell.Coordinate, reserveByUnderlaySpawnTag);
		}
	}
}
