/*
 * Handles what happens after a mechanic on the board is hit and throws parts. For bubble packs and
 * surprise boxes, it first picks each part's target cell: candidates are sorted into priority
 * buckets, the farthest one in the best bucket is reserved through cellRaceResolver, and the cell
 * is pushed onto the part. Then each part's flight is scheduled with start and end handlers, and
 * on arrival the carried kind is placed and the reservation freed. The rest feeds turn and time
 * data to BoardMonitor, tests tip swaps, spreads cover-fold damage, finds flash damage instances,
 * and answers the plague and moving-hard-trash resolver queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;
using GeometryExtensions = Match3.Game.Extensions.GeometryExtensions;
using TaskExtensions = Match3.Game.Extensions.TaskExtensions;
using CellMechanic = Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver, ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Finds the pack's cell by an equality scan over Mechanics. It buckets every usable spawn
		/// target by priority, storing each with its Manhattan distance from the pack, then drains
		/// the buckets in storageOrder until one cell is reserved and pushed onto the part.
		/// </summary>
		void HandleBubblePackPart(IMechanic bubblePack, IMechanicPart projectile)
		{
			Cell sourceCell = null;
			foreach (var (position, mechanic) in Mechanics)
			{
				if (mechanic.Equals(bubblePack))
				{
					sourceCell = GetCell(position);
					break;
				}
			}
			// A pack that no longer sits on the board gets no target, so the part later flies
			// without one.
			if (sourceCell == null)
			{
				return;
			}
			var sourcePosition = sourceCell.Coordinate;
			var spawnTargets = GetMechanicSpawnTargets(sourcePosition, bubblePack.Size, projectile.DefaultSpawnOffset, projectile.SpawnAreasIds, projectile.AllowSpawnUnderSource);
			// Each entry pairs a position with its distance from the source, for example source
			// (2,2) and target (4,1) give distance 3.
			var selectedCellsBySpawnPriority = new Dictionary<SpawnPriorityType, List<(IntVector2, int)>>();
			void SelectCellBy(Cell targetCell, SpawnPriorityType priority)
			{
				selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(priority, (targetCell.Coordinate, (targetCell.Coordinate - sourcePosition).ManhattanLength()));
			}
			// True when the cell's blocker has interaction layer above 2, or dies with its item
			// while the cell has no underlay list or has an underlay target that also dies with
			// the item. Such cells are skipped before any bucketing.
			bool IsCellAlreadyTargetedForGoalBlocker(Cell cell)
			{
				if (TryFindBlocker(cell.Coordinate, out _, out var existedBlocker) &&
					(existedBlocker.InteractionLayer > 2 ||
					(existedBlocker.DieWithItem &&
					(!Underlays.TryGetValue(cell.Coordinate, out var list) || list.OfType<IBlockerTarget>().Any(i=> i.DieWithItem)))))
				{
					return true;
				}
				return false;
			}
			bool IsGoalBlocker(IMechanic mechanic)
			{
				return IsGoalMechanic(mechanic);
			}
			foreach (var targetPosition in spawnTargets)
			{
				if (!TryGetCell(targetPosition, out var cell))
				{
					continue;
				}
				if (IsCellAlreadyTargetedForGoalBlocker(cell))
				{
					continue;
				}
				if (TryFindBlocker(cell.Coordinate, out var targetPos, out var blocker))
				{
					if (blocker.InteractionLayer > 2)
					{
						continue;
					}
					// Because && binds tighter than ||, the underlay lookup runs only when the
					// blocker itself is not a goal. Any goal underlay also moves the cell into
					// GoalBlockersCells.
					SelectCellBy(cell, IsGoalBlocker(blocker) || Underlays.TryGetValue(cell.Coordinate, out var blockerUnderlayers) && blockerUnderlayers.Any(IsGoalBlocker) ? SpawnPriorityType.GoalBlockersCells : SpawnPriorityType.NoneGoalBlockersCells);
					continue;
				}
				// An empty cell shares its bucket with buttered cells.
				if (cell.Item == null)
				{
					SelectCellBy(cell, SpawnPriorityType.EmptyOrWithButterCells);
					continue;
				}
			
				var isValidatedCornerstone = cell.Item.kind == ItemKind.ItemCornerstoneKind;
				var isTrash = MechanicFactory.IsTrash(cell.Content);
				var isHardTrash = MechanicFactory.IsHardTrash(cell.Content);
				var isMovingHardTrash = MechanicFactory.IsMovingHardTrash(cell.Content);
				var isTrashInnateLevelOne = MechanicFactory.IsTrashInnateLevelOne(cell.Content);
				var isTrashInnateLevelTwo = MechanicFactory.IsTrashInnateLevelTwo(cell.Content);
				// These are the item cells that can count toward a goal. Cells whose items match
				// none of these and are not bonuses fall through and are never selected.
				var isAppropriateItemWithMechanic = isValidatedCornerstone || isTrash || isHardTrash || isMovingHardTrash || isTrashInnateLevelOne || isTrashInnateLevelTwo || cell.Item.IsMarble;
				if (isAppropriateItemWithMechanic)
				{
					// An item counts as a goal only when the level has the matching goal.
					// Cornerstones map to the Drop goal, and marbles map to the goal type derived
					// from their own kind.
					if ((isValidatedCornerstone && ContainsGoal(GoalType.Drop))
						|| (isTrash && ContainsGoal(GoalType.Trash))
						|| (isTrashInnateLevelOne && ContainsGoal(GoalType.TrashInnateLevelOne))
						|| (isTrashInnateLevelTwo && ContainsGoal(GoalType.TrashInnateLevelTwo))
						|| (isHardTrash && ContainsGoal(GoalType.HardTrash))
						|| (isMovingHardTrash && ContainsGoal(GoalType.MovingHardTrash))
						|| (cell.Item.IsMarble && ContainsGoal(BoardGoal.GetGoalType(cell.Item.kind))))
					{
						SelectCellBy(cell, SpawnPriorityType.GoalItemsCells);
						continue;
					}
				
					// A non-goal candidate item on butter is ranked with empty cells, not with the
					// other non-goal items.
					if (cell.hasButter)
					{
						SelectCellBy(cell, SpawnPriorityType.EmptyOrWithButterCells);
						continue;
					}

					SelectCellBy(cell, SpawnPriorityType.NoneGoalItemsCells);
					continue;
				}
				// Bonus cells are bucketed by bonus kind. An unlisted bonus kind falls back to
				// NoneGoalItemsCells.
				if (cell.Item.IsBonusOrFlash)
				{
					SelectCellBy(cell, cell.Item.kind switch
					{
						ItemKind.Kite => SpawnPriorityType.KiteBonusCells,
						ItemKind.AreaBomb => SpawnPriorityType.BombBonusCells,
						ItemKind.HorizontalBomb or ItemKind.VerticalBomb => SpawnPriorityType.LineBonusCells,
						ItemKind.ItemFlashBombKind => SpawnPriorityType.FlashBonusCells,
						_ => SpawnPriorityType.NoneGoalItemsCells
					});
				}
			}
			// Buckets are tried in this order, so non-goal items and blockers are used first and
			// bonus cells only when nothing else can be reserved.
			var storageOrder = new[]
			{
				SpawnPriorityType.NoneGoalItemsCells,
				SpawnPriorityType.NoneGoalBlockersCells,
				SpawnPriorityType.EmptyOrWithButterCells,
				SpawnPriorityType.GoalItemsCells,
				SpawnPriorityType.GoalBlockersCells,
				SpawnPriorityType.KiteBonusCells,
				SpawnPriorityType.BombBonusCells,
				SpawnPriorityType.LineBonusCells,
				SpawnPriorityType.FlashBonusCells,
			};

			// Each pop takes the farthest remaining candidate, choosing at random among ties. A
			// candidate whose reservation fails has already been removed, so the loop moves on to
			// the next-farthest.
			bool TryFindCellInStorage(SpawnPriorityType type)
			{
				if (selectedCellsBySpawnPriority.TryGetValue(type, out var potentialCells))
				{
					while (potentialCells.Count > 0)
					{
						if (TryPopRandomWithMaxDistance(potentialCells, out var ret, out _))
						{
							if (cellRaceResolver.TryReserve(ret, reserveByCommonSpawnTag))
							{
								// If reserve was successful, we have found a cell, otherwise try another cell
								projectile.PushTargetPosition(ret);
								return true;
							}
							continue;
						}
						break;
					}
				}
				return false;
			}
			// The first bucket that yields a reserved cell ends the search. If none does, no
			// target is pushed.
			foreach (var storageType in storageOrder)
			{
				if (TryFindCellInStorage(storageType))
				{
					return;
				}
			}
		}

		/// <summary>
		/// Works like the bubble-pack handler, but it also returns when the part carries no spawn
		/// kind. All candidates go into one bucket, NoneGoalItemsCells, which is the first entry in
		/// storageTypes.
		/// </summary>
		void HandleSurpriseBoxPart(IMechanic surpriseBox, IMechanicPart projectile)
		{
			Cell sourceCell = null;
			foreach (var (position, mechanic) in Mechanics)
			{
				if (mechanic.Equals(surpriseBox))
				{
					sourceCell = GetCell(position);
					break;
				}
			}
			if (sourceCell == null || projectile.SpawnKind == null)
			{
				return;
			}

			// The ids are compared exactly. Only these two make the spawn kind a wrapper, and
			// wrappers get the stricter cell filter below.
			bool isSpawnKindWrapper = projectile.SpawnKind.Id switch
			{
				"StrongChain" or "GravityCap" => true,
				_ => false,
			};
			var spawnKindItemInteractionLayer = 0;
			if (projectile.SpawnKind.TryCreateExtra(out var extra))
			{
				if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(extra.ExtraId, out var mechanicType))
				{
					spawnKindItemInteractionLayer = mechanicType.InteractionLayer;
				}
			}
			var sourcePosition = sourceCell.Coordinate;
			var spawnTargets = GetMechanicSpawnTargets(sourcePosition, surpriseBox.Size, projectile.DefaultSpawnOffset, projectile.SpawnAreasIds, projectile.AllowSpawnUnderSource);
			var selectedCellsBySpawnPriority = new Dictionary<SpawnPriorityType, List<(IntVector2, int)>>();

			// Rebuilds the bucket from the current spawnTargets. It skips cells off the board and
			// cells whose blocker is above layer 2. For wrappers it also skips unblocked item
			// cells that are already chained or gravity-capped, or that hold anything other than a
			// marble or bonus.
			void FillSelectedCells()
			{
				selectedCellsBySpawnPriority.Clear();
				foreach (var targetPosition in spawnTargets)
				{
					if (!TryGetCell(targetPosition, out var cell))
					{
						continue;
					}
					if (TryFindBlocker(cell.Coordinate, out _, out var blocker))
					{
						if (blocker.InteractionLayer > 2)
						{
							continue;
						}
					}
					else if (cell.Item != null &&
						(isSpawnKindWrapper &&
						(cell.IsChained || cell.IsGravityCap || !cell.Item.IsMarble && !cell.Item.IsBonusOrFlash)))
					{
						continue;
					}
					selectedCellsBySpawnPriority.AppendValueCollectionOrCreate(SpawnPriorityType.NoneGoalItemsCells, (cell.Coordinate, (cell.Coordinate - sourcePosition).ManhattanLength()));
				}
			}

			// When no target passes the filter, the targets are recomputed with zero offset, no
			// spawn areas and no spawning under the source. The list is refilled in place so
			// FillSelectedCells reads the new set.
			FillSelectedCells();
			if (selectedCellsBySpawnPriority.Count == 0)
			{
				spawnTargets.Clear();
				spawnTargets.AddRange(GetMechanicSpawnTargets(sourcePosition, surpriseBox.Size, Size.Zero, null, false));
				FillSelectedCells();
			}

			var storageTypes = new[]
			{
				SpawnPriorityType.NoneGoalItemsCells,
				SpawnPriorityType.EmptyOrWithButterCells,
				SpawnPriorityType.GoalItemsCells,
				SpawnPriorityType.TrashCells,
				SpawnPriorityType.HardTrashCells,
				SpawnPriorityType.MovingHardTrashCells,
				SpawnPriorityType.KiteBonusCells,
				SpawnPriorityType.BombBonusCells,
				SpawnPriorityType.LineBonusCells,
				SpawnPriorityType.FlashBonusCells,
				SpawnPriorityType.NoneGoalBlockersCells,
				SpawnPriorityType.GoalBlockersCells,
			};
			foreach (var type in storageTypes)
			{
				// Do not put wrapper on Butter to prevent destroying Box
				if (type == SpawnPriorityType.EmptyOrWithButterCells && isSpawnKindWrapper)
				{
					continue;
				}
				if (selectedCellsBySpawnPriority.TryGetValue(type, out var potentialCells))
				{
					while (potentialCells.Count > 0)
					{
						// Same pop-farthest-then-reserve loop as the bubble pack. A failed
						// reservation drops that candidate and tries the next.
						if (TryPopRandomWithMaxDistance(potentialCells, out var ret, out _))
						{
							if (cellRaceResolver.TryReserve(ret, reserveByCommonSpawnTag))
							{
								// If reserve was successful, we have found a cell, otherwise try another cell
								projectile.PushTargetPosition(ret);
								return;
							}
							continue;
						}
						break;
					}
				}
			}
		}
		/// <summary>
		/// Cell valueness is invalidated before the empty-hit check, so it happens on every hit.
		/// For bubble packs and surprise boxes, every part gets its target reserved synchronously
		/// before any flight is scheduled.
		/// </summary>
		protected override void OnMechanicHit(IMechanic mechanic, MechanicHitData hitData)
		{
			InvalidateCellValueness();

			if (hitData == null || hitData.Parts.Count == 0)
			{
				return;
			}

			var lockForAnimationTime = !Underlays.Values.SelectMany(list => list).Contains(mechanic);
			PartFlyStartHandler partFlyStartHandler;
			PartFlyEndHandler partFlyEndHandler;

			// Just logic actions that do not produce any events,
			// triggered in reaction to effect when projectile arrives
			if (MechanicFactory.IsBubblePack(mechanic))
			{
				foreach (var part in hitData.Parts)
				{
					HandleBubblePackPart(mechanic, part);
				}

				partFlyStartHandler = UnstashBubbleGoal;
				partFlyEndHandler = HandleSpawnKindResult;
			}
			else if (MechanicFactory.IsPadPack(mechanic))
			{
				// One set is shared across all parts of this hit and passed to each call.
				var visitedCells = new HashSet<IntVector2>();
				foreach (var part in hitData.Parts)
				{
					HandlePadPackPart(mechanic, part, visitedCells);
				}

				partFlyStartHandler = UnstashPadGoal;
				partFlyEndHandler = HandlePadResult;
			}
			else if (MechanicFactory.IsTrashPack(mechanic))
			{
				foreach (var part in hitData.Parts)
				{
					HandleTrashPackPart(mechanic, part);
				}

				partFlyStartHandler = null;
				partFlyEndHandler = HandleTrashResult;
			}
			else if (MechanicFactory.IsSurpriseBox(mechanic))
			{
				foreach (var part in hitData.Parts)
				{
					HandleSurpriseBoxPart(mechanic, part);
				}

				partFlyStartHandler = CountSpawnKindFlyEnd;
				partFlyEndHandler = HandleSpawnKindResult;
			}
			else if (MechanicFactory.IsInfinitySlices(mechanic))
			{
				// Infinity slices and the trash kinds below pick no target here. They only count
				// progress when a part starts flying.
				partFlyStartHandler = CountCollectedInfinitySlices;
				partFlyEndHandler = null;
			}
			else if (MechanicFactory.IsTrash(mechanic))
			{
				partFlyStartHandler = CountRemovedTrash;
				partFlyEndHandler = null;
			}
			else if (MechanicFactory.IsTrashInnateLevelOne(mechanic))
			{
				partFlyStartHandler = CountRemovedTrashInnateLevelOne;
				partFlyEndHandler = null;
			}
			else if (MechanicFactory.IsTrashInnateLevelTwo(mechanic))
			{
				partFlyStartHandler = CountRemovedTrashInnateLevelTwo;
				partFlyEndHandler = null;
			}
			else if (MechanicFactory.IsHardTrash(mechanic))
			{
				partFlyStartHandler = CountRemovedHardTrash;
				partFlyEndHandler = null;
			}
			else
			{
				partFlyStartHandler = null;
				partFlyEndHandler = null;
			}

			foreach (var projectile in hitData.Parts)
			{
				// The delayed call captures the handler pair chosen above. IsThrownIntoFly is set
				// at once, before the delayed hit runs.
				softTasks.ScheduleIfNeed(projectile.StartDelay, () => TryPerformHit(projectile, partFlyStartHandler, partFlyEndHandler), null);
				projectile.IsThrownIntoFly = true;
			}
		}	

		/// <summary>
		/// Hands a part to its flying visual, which pops the part's target and raises FlyStart and
		/// FlyEnd. A part without such a visual starts and ends its flight at once.
		/// </summary>
		void TryPerformHit(IMechanicPart part, PartFlyStartHandler onFlyStart, PartFlyEndHandler onFlyEnd)
		{
			// Handlers are subscribed before the visual takes over or the events are raised
			// directly, so neither event is missed.
			if (onFlyStart != null)
			{
				part.FlyStart += onFlyStart;
			}
			if (onFlyEnd != null)
			{
				part.FlyEnd += onFlyEnd;
			}
			var entity = part.Visual?.Components.OfType<IMechanicPartEntity>().FirstOrDefault();
			if (entity != null)
			{
				entity.ProvideType(part);
				return;
			}
			// A part with no pushed target counts as nonspawning and ends its flight immediately
			// with whatever target the pop produced.
			var isNonspawning = !part.TryPopTargetPosition(out var target);
			// The second argument is true only when the part has a goal type that the level
			// contains.
			part.RaiseFlyStart(isNonspawning, part.GoalType.HasValue && ContainsGoal(part.GoalType.Value));
			part.RaiseFlyEnd(target);
		}

		/// <summary>
		/// Places what the part carries on its target cell: an item kind replaces the item, a
		/// bubble goes under the cell, other mechanics are set up as blockers or chips.
		/// </summary>
		private void HandleSpawnKindResult(IntVector2? cellPosition, SpawnKind spawnKind)
		{
			if (cellPosition == null || !TryGetCell(cellPosition.Value, out var cell))
			{
				return;
			}
			// The reservation made during target selection is freed first, so it is released even
			// when nothing gets placed.
			cellRaceResolver.Free(cell.Coordinate, reserveByCommonSpawnTag);
			if (spawnKind == null)
			{
				return;
			}
			if (spawnKind.TryGetItem(out ItemKind kind))
			{
				// A random-group kind is replaced through randomGroupReplacements. With no
				// recorded replacement, the cell's item stays unchanged.
				if (!kind.IsRandomGroup() || randomGroupReplacements.TryGetValue(kind, out kind))
				{
					ReplaceItemKind(cell, kind);
				}
				return;
			}
			if (!spawnKind.TryCreateExtra(out var extra))
			{
				return;
			}
			// The blocker and chip factories take a list, so the single extra is wrapped, and only
			// the first description is set up.
			var extras = new List<ICellExtraData> { extra };
			if (extra is BubbleExtra bubbleExtra)
			{
				// The extra is recorded on the cell only when the mechanic was actually set up
				// there.
				if (MechanicFactory.TryCreate(mechanicsContainer, bubbleExtra, out IMechanic bubble) && TrySetupUnderlay(cell.Coordinate, bubble))
				{
					cell.Extras.Add(extra);
				}
			}
			else if (TryCreateBlockers(cell.Coordinate, extras, out var blockerDescriptions))
			{
				if (TrySetupBlocker(blockerDescriptions[0]))
				{
					cell.Extras.Add(blockerDescriptions[0].ExtraData);
				}
			}
			else if (TryCreateChips(cell.Coordinate, extras, out var chipDescriptions))
			{
				if (TrySetupChip(chipDescriptions[0]))
				{
					cell.Extras.Add(chipDescriptions[0].ExtraData);
				}
			}
		}

		/// <summary>
		/// Coroutine that runs once per frame for the board's lifetime. Time accumulates only while
		/// tips are not suppressed and no turn is being processed.
		/// </summary>
		IEnumerator<object> UpdateBoardMonitorTimeRoutine()
		{
			if (BoardMonitor == null)
			{
				yield break;
			}

			int lastTurn = 0;
			float turnTime = 0;
			float totalTime = 0;

			while (true)
			{
				yield return null;

				if (!SuppressMatchTips && !IsProcessingTurn())
				{
					float dt = Task.Current.Delta;
					turnTime += dt;
					totalTime += dt;
				}

				// A newly made turn resets the per-turn timer and forces a push to the monitor.
				var saveTurn = lastTurn < TurnsMade;
				if (saveTurn)
				{
					turnTime = 0;
					lastTurn = TurnsMade;
				}

				// Pushes only when the whole seconds of either timer pass the monitor's stored
				// whole seconds. For example, turnTime 3.9 against a stored 3.2 compares 3 to 3
				// and skips, while 4.0 compares 4 to 3 and pushes, so updates come about once a
				// second.
				if (!saveTurn && (int) turnTime <= (int) BoardMonitor.TurnTimeElapsedSec &&
				    (int) totalTime <= (int) BoardMonitor.TimeElapsedSec)
				{
					continue;
				}

				BoardMonitor.Change(editor =>
				{
					editor.TurnsElapsed = lastTurn;
					editor.TimeElapsedSec = totalTime;
					editor.TurnTimeElapsedSec = turnTime;
				});
			}
		}

		/// <summary>
		/// Double taps never qualify. The move qualifies when its tip match contains at least three
		/// items of the desired kind.
		/// </summary>
		bool CanSwapForMatch3(FoundMove move, ItemKind desiredItem)
		{
			if (move.Type == MoveType.DoubleTap)
			{
				return false;
			}

			var list = CheckMatchForTip(move.LeftTop, move.Type == MoveType.HorizontalSwap,
				new HashSet<Item>()).MatchedItems;
			if (list == null)
			{
				return false;
			}
			return list.Count(item => item.kind == desiredItem) >= 3;
		}

		/// <summary>
		/// The match is computed from the current board. The butter test then runs between two
		/// SwapItems calls on the same pair, and is profitable only when the match covers both
		/// buttered and unbuttered cells.
		/// </summary>
		bool CanSwapForButter(FoundMove move)
		{
			if (move.Type == MoveType.DoubleTap)
			{
				return false;
			}

			var matchInfo = CheckMatchForTip(move.LeftTop, move.Type == MoveType.HorizontalSwap, new HashSet<Item>());

			if (matchInfo.MatchedItems == null || matchInfo.MatchedItems.Count == 0)
			{
				return false;
			}
			var cellLeftTop = GetCellSafe(move.LeftTop);
			var cellRightBottom = GetCellSafe(move.RightBottom);
			if(cellLeftTop == null || cellRightBottom == null)
			{
				return false;
			}
			SwapItems(cellLeftTop, cellRightBottom);
			var isProfitable = matchInfo.MatchedItems.Exists(item => item.cell.hasButter) &&
							   matchInfo.MatchedItems.Exists(item => !item.cell.hasButter);
			SwapItems(cellLeftTop, cellRightBottom);
			return isProfitable;
		}

		/// <summary>
		/// Same swap bracket as the butter check. It is profitable when any matched item's cell has
		/// a neighbour, in any direction, that is match-around or holds hooded or color quad
		/// slices.
		/// </summary>
		bool CanSwapForMatchAround(FoundMove move)
		{
			if (move.Type == MoveType.DoubleTap)
			{
				return false;
			}
			var matchInfo = CheckMatchForTip(move.LeftTop, move.Type == MoveType.HorizontalSwap, new HashSet<Item>());

			if (matchInfo.MatchedItems == null || matchInfo.MatchedItems.Count == 0)
			{
				return false;
			}
			var cellLeftTop = GetCellSafe(move.LeftTop);
			var cellRightBottom = GetCellSafe(move.RightBottom);
			if (cellLeftTop == null || cellRightBottom == null)
			{
				return false;
			}
			SwapItems(cellLeftTop, cellRightBottom);
			var isProfitable = matchInfo.MatchedItems.Exists(item =>
			{
				foreach (var dir in DirectionHelpers.AllDirections)
				{
					var cell = GetCellSafe(item.cell.Coordinate + DirectionHelpers.ToIntVector(dir));
					if (cell != null)
					{
						if (cell.IsMatchAround || cell.IsHoodedQuadSlices || cell.IsColorQuadSlices)
						{
							return true;
						}
					}
				}
				return false;
			});

			SwapItems(cellLeftTop, cellRightBottom);
			return isProfitable;
		}


		/// <summary>
		/// Collects up to three hint targets: one per bonus plus one for the pair. The combo target
		/// also bumps the global usage count, even when BoardMonitor is null.
		/// </summary>
		void MarkComboAsUsed(ItemKind bonus1, ItemKind bonus2)
		{
			var usedBonuses = new List<AdaptiveHintTargets>(3);
			if (AdaptiveHintType.TryGetBonusTarget(bonus1, out var target))
			{
				usedBonuses.Add(target);
			}
			if (AdaptiveHintType.TryGetBonusTarget(bonus2, out target))
			{
				usedBonuses.Add(target);
			}
			if (AdaptiveHintType.TryGetComboTarget(bonus1, bonus2, out target))
			{
				usedBonuses.Add(target);
				int usages = Match3GlobalEnvironment.Instance.GetComboUsagesCount(target);
				Match3GlobalEnvironment.Instance.SetComboUsagesCount(target, usages + 1);
			}
			if (usedBonuses.Count > 0) {
				BoardMonitor?.Change(editor => {
					foreach (var t in usedBonuses)
					{
						// Using these bonuses clears their missing-time entries on the monitor.
						editor.MissingBonusTimes.Remove(t);
					}
				});
			}
		}

		/// <summary>
		/// Returns false when the mechanic is in no cover-fold group. Positions of all group
		/// members, including this one, are collected before the hit. When the hit lands, every
		/// member cell takes damage with the same reason, and positions without a cell are skipped.
		/// </summary>
		bool TryHitCoverFold(Cell cell, IMechanic mechanic, CellMechanic.CellContentHit contentHit)
		{
			if (!coverFoldManager.TryGetGroup(mechanic, out var coverFoldGroup))
			{
				return false;
			}
			var foldPositions  = new List<IntVector2>();
			foreach (var (position, m) in Mechanics)
			{
				if (coverFoldManager.TryGetGroup(m, out var group) &&
					group == coverFoldGroup)
				{
					foldPositions.Add(position);
				}
			}
			if (cell.Content.TryHit(contentHit))
			{
				foreach (var pos in foldPositions)
				{
					GetCellSafe(pos)?.TryAddDamage(contentHit.DamageReason);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Looks only at cells whose item was spawned by a flash when the reason comes from a
		/// flash. It returns the first color damager instance with the same root reason that passes
		/// checkSource called with false.
		/// </summary>
		bool TryGetFlashDamageInstance(IntVector2 pos, DamageReason reason, DamageReason.CheckSourceDelegate checkSource, out DamageReason flashDamageInstance) {
			flashDamageInstance = null;
			if (IsValidCell(pos) && GetCell(pos).Item?.bonusSpawnedByFlash != null && DamageReason.IsFromFlash(reason, true)) {
				flashDamageInstance = colorDamagerDamageInstances.Find(
					instance => instance.RootReason == reason.RootReason && checkSource(instance, false));
			}
			return flashDamageInstance != null;
		}

		/// <summary>
		/// A cell counts as reserved by the base board or by a spawn race. A missing race resolver
		/// adds no reservations.
		/// </summary>
		public override bool IsCellReserved(IntVector2 position)
		{
			if (base.IsCellReserved(position))
			{
				return true;
			}
			return cellRaceResolver?.IsReserved(position) ?? false;
		}

		/// <summary>
		/// This board is checked first. Otherwise the search continues through the frame's nodes
		/// with the same analyzed set.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			if (ContextSeeker.AnalyzeObject(this, predicate, analyzedObjects, out var context))
			{
				return context;
			}
			return new DefaultNodesContextSeeker(frame)
				.FindContext(predicate, analyzedObjects);
		}
		
		/// <summary>
		/// Single pass that keeps the indices of the largest distance seen so far. Distances
		/// [2,5,3,5] give max 5 and indices {1,3}, and one of those is removed at random. An empty
		/// list returns InvalidCell and false.
		/// </summary>
		static bool TryPopRandomWithMaxDistance(IList<(IntVector2 position, int distance)> sourceList, out IntVector2 position, out int maxDistance)
		{
			maxDistance = 0;
			var listCount = sourceList.Count;
			if (listCount == 0)
			{
				position = InvalidCell;
				return false;
			}
			var maxDistanceIndices = new List<int>();
			for (int i = 0; i < listCount; ++i)
			{
				var distance = sourceList[i].distance;
				if (distance > maxDistance)
				{
					maxDistance = distance;
					maxDistanceIndices.Clear();
				}
				if (distance == maxDistance)
				{
					maxDistanceIndices.Add(i);
				}
			}
			var selectedIndex = Toolbox.Random(maxDistanceIndices);
			position = sourceList[selectedIndex].position;
			sourceList.RemoveAt(selectedIndex);
			return true;
		}

		/// <summary>
		/// Plague may grow on any existing cell not locked by a longboard.
		/// </summary>
		bool IPlagueResolver.CanGrowUpAt(IntVector2 position)
		{
			return TryGetCell(position, out var targetCell) && !targetCell.isLockedByLongboard;
		}

		/// <summary>
		/// Returns the neighbours in all directions that are not behind a wall and that plague
		/// could take over. A missing or longboard-locked source returns no cells.
		/// </summary>
		IEnumerable<Cell> IPlagueResolver.GetExpansions(IntVector2 source)
		{
			bool CanPlagueExpandTo(Cell cell)
			{
				if (cell != null &&
					cell.blocked == 0 && cell.blockedByTornado == 0 && !cell.isLockedByLongboard &&
					cell.Item != null && cell.state == CellState.Idle &&
					(cell.Item.IsMarble || cell.Item.IsBonusOrFlash))
				{
					// Reservability is only checked here, not taken, so expansion candidates stay
					// free for other spawns.
					return cellRaceResolver.CanReserve(cell.Coordinate, reserveByCommonSpawnTag);
				}
				return false;
			}
			if (!TryGetCell(source, out var cell) || cell.isLockedByLongboard)
			{
				return Enumerable.Empty<Cell>();
			}
			var ret = new List<Cell>(DirectionHelpers.AllDirections.Length);
			foreach (var dir in DirectionHelpers.AllDirections)
			{
				if (TryGetCell(source + DirectionHelpers.ToIntVector(dir), out var neighbor) &&
					!IsWallInDirection(source, dir) && CanPlagueExpandTo(neighbor))
				{
					ret.Add(neighbor);
				}
			}
			return ret;
		}

		/// <summary>
		/// Finds the chip's position in Chips. An invalid or blocked cell ends the search with
		/// InvalidCell and false. A falling cell is reported as a valid source that cannot move
		/// yet.
		/// </summary>
		bool IMovingHardTrashResolver.TryGetSwapSource(IMovingHardTrash movingHardTrash, out IntVector2 source, out bool canMove)
		{
			foreach (var (position, chip) in Chips)
			{
				if (chip.Equals(movingHardTrash))
				{
					if (!(IsValidCell(position) && TryGetCell(position, out var cell) && cell.blocked == 0))
					{
						break;
					}
					source = position;
					canMove = cell.state != CellState.Falling;
					return true;
				}
			}
			source = InvalidCell;
			canMove = false;
			return false;
		}
	}
}
