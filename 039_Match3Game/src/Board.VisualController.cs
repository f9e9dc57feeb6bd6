/*
 * Keeps the board's mechanic bookkeeping in step with its cells as mechanics are placed, nested
 * inside one another, removed, peeled layer by layer and moved. Each step updates cell content
 * layers, blocker flags and placeholder items together with the mechanics, chips and description
 * maps. Removing a mechanic unwraps whatever it held and places each of those again through
 * TrySetupMechanic, so setup and removal call each other. Breaking a mechanic removes it without
 * disposal and parks it in dyingMechanics until OnMechanicBroken disposes it, while the cells it
 * covered stay locked from falling. Spawn target selection and a per-goal stash counter live here
 * too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Common;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class Board
	{
		/// <summary>
		/// Places a mechanic at position and resolves overlaps with mechanics already on the board.
		/// If the new one can wrap an overlapped mechanic, it absorbs it and takes over its map
		/// entries. If an existing one can wrap the new one, the new one only gets cell content and
		/// no map entry. If neither can wrap, setup fails. Returns false only in that last case.
		/// </summary>
		protected bool TrySetupMechanic(IntVector2 position, IMechanic mechanic)
		{
			var result = false;
			var isChip = chipDescriptions.TryGetValue(mechanic, out ChipDescription chipDescription);
			// Writes the mechanic's parts into each covered cell; skipLegacyCellContent leaves the
			// blocker flags alone when the mechanic goes inside one that already owns them.
			void SetupContent(bool skipLegacyCellContent)
			{
				var isBlocker = blockerDescriptions.TryGetValue(mechanic, out BlockerDescription blockerDescription);
				var isWrapper = isBlocker && blockerDescription.Blocker.IsWrapper;
				var setupAsNone = !isChip && isBlocker && !isWrapper && !blockerDescription.Blocker.IsFixed;
				foreach (var cell in EnumerateMechanicCells(position, mechanic)) {
					cell.Content.TryCompose(mechanic.InteractionLayer, mechanic.Parts[cell.Coordinate - position]);
					if (isBlocker && !skipLegacyCellContent) {
						// A wrapper keeps the cell's current blocker in originallyBlocked so
						// TryRemoveMechanic can restore it later; any other blocker sets both
						// fields to the same value.
						cell.originallyBlocked = isWrapper ? cell.blocked : blockerDescription.LegacyBlocker;
						cell.blocked = blockerDescription.LegacyBlocker;
						cell.BlockerTarget = blockerDescription.Blocker;
					}
					// Chips reserve the item slot, and non-fixed, non-wrapper blockers put a None
					// placeholder there; the previous item's position is kept, else the cell
					// centre is used.
					if (isChip) {
						cell.Item = new Item {
							kind = ItemKind.Reserved,
							Position = cell.Item?.Position ?? CellCenter(cell.Coordinate),
						};
					} else if (setupAsNone) {
						cell.Item = new Item {
							kind = ItemKind.None,
							Position = cell.Item?.Position ?? CellCenter(cell.Coordinate),
						};
					}
				}
			}
			// Iterates over a copy because absorbed mechanics are removed from mechanics inside
			// the loop.
			foreach (var (otherPosition, otherMechanic) in mechanics.ToArray()) {
				var mechanicIntersection = MechanicFactory.Intersect(position, mechanic, otherPosition, otherMechanic).Any();
				if (mechanicIntersection) {
					if (mechanic.TryWrapAround(otherPosition - position, otherMechanic)) {
						SetupContent(skipLegacyCellContent: false);
						mechanics.Remove(otherPosition);
						chips.Remove(otherPosition);
						// The result flag lets the new mechanic enter the maps only once, even
						// when it absorbs several overlapped mechanics.
						if (!result) {
							mechanics.Add(position, mechanic);
							if (isChip) {
								chips.Add(position, chipDescription.Chip);
							}
							result = true;
						}
					} else if (otherMechanic.TryWrapAround(position - otherPosition, mechanic)) {
						// The new mechanic now lives inside the existing one, so it gets content
						// but no map entry, and the cell blocker flags stay with the outer
						// mechanic.
						SetupContent(skipLegacyCellContent: true);
						return true;
					} else {
						// A mechanic absorbed earlier in this loop is put back as it was, so the
						// failed setup adds nothing.
						if (result) {
							TryRemoveMechanic(position);
						}
						return false;
					}
				}
			}
			if (!result) {
				SetupContent(skipLegacyCellContent: false);
				mechanics.Add(position, mechanic);
				if (isChip) {
					chips.Add(position, chipDescription.Chip);
				}
			}
			return true;
		} 

		/// <summary>
		/// Removes the mechanic covering position, found by its origin (which may differ from
		/// position), and undoes what TrySetupMechanic wrote. It then places each mechanic it had
		/// wrapped at origin plus stored offset. With disposeImmediately false, chip cells are
		/// marked Dying instead of cleared and the mechanic is not disposed, so OnMechanicBreak can
		/// keep it in dyingMechanics.
		/// </summary>
		protected bool TryRemoveMechanic(IntVector2 position, bool disposeImmediately = true)
		{
			if (!TryFindMechanic(position, out IntVector2 mechanicPosition, out IMechanic mechanic)) {
				return false;
			}
			var isBlocker = blockerDescriptions.TryGetValue(mechanic, out BlockerDescription blockerDescription);
			var isChip = chipDescriptions.ContainsKey(mechanic);
			var isTemporaryBlocker = isBlocker && !blockerDescription.Blocker.IsFixed && !blockerDescription.Blocker.IsWrapper;
			foreach (var cell in EnumerateMechanicCells(mechanicPosition, mechanic)) {
				if (cell.Content.TryDecompose(mechanic.InteractionLayer, out ICellContent cellContent)) {
					cellContent.TryRemoveExtraData(cell.Extras, out ICellExtraData extraData);
					if (isBlocker) {
						// Equal values mean the blocker stood alone, so the cell becomes
						// unblocked; different values mean it wrapped an earlier blocker, whose
						// value is restored.
						if (cell.blocked == cell.originallyBlocked) {
							cell.blocked = CellBlocker.None;
							cell.originallyBlocked = CellBlocker.None;
						} else {
							cell.blocked = cell.originallyBlocked;
						}
						cell.BlockerTarget = null;
					}
				}
				if (cell.Item != null) {
					if (isChip) {
						if (disposeImmediately) {
							cell.Item = null;
						} else {
							cell.state = CellState.Dying;
						}
					} else if (cell.Item.kind == ItemKind.None & isTemporaryBlocker) {
						cell.Item = null;
					}
				}
			}
			// Nested mechanics are taken before disposal and set up only after this mechanic's map
			// entries are gone, so TrySetupMechanic does not meet it as an overlap.
			var nestedMechanics = mechanic.Unwrap();
			chips.Remove(mechanicPosition);
			mechanics.Remove(mechanicPosition);
			chipDescriptions.Remove(mechanic);
			blockerDescriptions.Remove(mechanic);
			if (disposeImmediately) {
				mechanic.Dispose();
			}
			foreach (var (offset, nestedMechanic) in nestedMechanics) {
				var setupPosition = mechanicPosition + offset;
				if (!TrySetupMechanic(setupPosition, nestedMechanic)) {
					Log.Instance.Error($"Can't setup mechanic '{nestedMechanic}' at {setupPosition}");
				}
			}
			return true;
		}

		/// <summary>
		/// Peels nested mechanics at position until one matches selector and removes only that one.
		/// Each non-matching outer layer is removed without disposal, the search recurses into what
		/// it had wrapped, and the outer layer is then set up again from its saved description,
		/// with its extra data put back on the cell. Returns the inner result, which is false once
		/// a position has no mechanic left.
		/// </summary>
		protected bool TryRemoveNestedBlocker(IntVector2 position, Func<IMechanic, bool> selector)
		{
			if (!TryFindMechanic(position, out IntVector2 mechanicPosition, out IMechanic mechanic)) {
				return false;
			}
			if (selector(mechanic)) {
				return TryRemoveMechanic(mechanicPosition);
			}
			// Descriptions are read before removal because TryRemoveMechanic deletes them from the
			// maps.
			var isBlocker = blockerDescriptions.TryGetValue(mechanic, out BlockerDescription blockerDescription);
			var isChip = chipDescriptions.TryGetValue(mechanic, out ChipDescription chipDescription);
			if (!TryRemoveMechanic(mechanicPosition, false)) {
				return false;
			}
			var result = TryRemoveNestedBlocker(mechanicPosition, selector);
			if (isBlocker && TrySetupBlocker(blockerDescription)) {
				if (TryGetCell(mechanicPosition, out var cell)) {
					cell.Extras.Add(blockerDescription.ExtraData);
				}
				return result;
			} else if (isChip && TrySetupChip(chipDescription)) {
				if (TryGetCell(mechanicPosition, out var cell)) {
					cell.Extras.Add(chipDescription.ExtraData);
				}
				return result;
			}
			return result;
		}

		protected bool TryMoveMechanicDirectly(IntVector2 fromPosition, IntVector2 toPosition)
		{
			return
				TryGetCell(fromPosition, out Cell sourceCell) &&
				TryGetCell(toPosition, out Cell targetCell) &&
				TryMoveMechanicDirectly(sourceCell, targetCell);
		}

		/// <summary>
		/// Moves the mechanic whose origin is exactly the source cell. It fails if the source is
		/// only covered by a mechanic rooted elsewhere, if a target cell under any part already has
		/// a blocker, or if the source content cannot be split into layers. A multi-part mechanic
		/// is logged as an error but still moved.
		/// </summary>
		protected virtual bool TryMoveMechanicDirectly(Cell sourceCell, Cell targetCell)
		{
			var from = sourceCell.Coordinate;
			var to = targetCell.Coordinate;
			if (!TryFindMechanic(from, out IntVector2 position, out IMechanic mechanic) || from != position) {
				return false;
			}
			if (mechanic.Parts.Count > 1) {
				Log.Instance.Error(
					$"Trying to move multi-cell mechanic at {from}. " +
					$"Non-fixed mechanics must be 1x1 cell-size."
				);
			}
			foreach (var offset in mechanic.Parts.Keys) {
				if (TryFindBlocker(to + offset, out _, out _)) {
					return false;
				}
			}
			if (!sourceCell.Content.TryDecompose(out IReadOnlyDictionary<int, ICellContent> layeredContent)) {
				return false;
			}
			// Negative-layer and non-solid content is composed back into the source; solid content
			// goes to the target, taking its extra data with it when both steps succeed.
			foreach (var (layer, cellContent) in layeredContent) {
				if (layer < 0 || !cellContent.IsSolid) {
					sourceCell.Content.TryCompose(layer, cellContent);
				} else {
					if (
						targetCell.Content.TryCompose(layer, cellContent) &&
						cellContent.TryRemoveExtraData(sourceCell.Extras, out ICellExtraData extraData)
					) {
						targetCell.Extras.Add(extraData);
					}
				}
			}
			targetCell.blocked = sourceCell.blocked;
			targetCell.originallyBlocked = sourceCell.originallyBlocked;
			targetCell.BlockerTarget = sourceCell.BlockerTarget;
			sourceCell.blocked = CellBlocker.None;
			sourceCell.originallyBlocked = CellBlocker.None;
			sourceCell.BlockerTarget = null;
			if (blockerDescriptions.TryGetValue(mechanic, out var blockerDescription)) {
				blockerDescription.Position = to;
			}
			// Descriptions and the chips and mechanics maps are re-keyed to the new origin, so
			// later lookups by position find the mechanic there.
			if (chipDescriptions.TryGetValue(mechanic, out var chipDescription)) {
				chipDescription.Position = to;
				if (chips.TryGetValue(position, out var chip)) {
					chips.Remove(position);
					chips.Add(to, chip);
				}
			}
			mechanics.Remove(position);
			mechanics.Add(to, mechanic);
			return true;
		}

		/// <summary>
		/// Blockers are removed before chips, each through TryRemoveMechanic so cells are restored,
		/// and the loops run over copies because removal deletes description entries.
		/// </summary>
		protected override void ClearMechanics()
		{
			foreach (var chipDescription in blockerDescriptions.Values.ToArray()) {
				TryRemoveMechanic(chipDescription.Position);
			}
			blockerDescriptions.Clear();
			foreach (var chipDescription in chipDescriptions.Values.ToArray()) {
				TryRemoveMechanic(chipDescription.Position);
			}
			chipDescriptions.Clear();
			foreach (var list in underlays.Values.ToArray()) {
				list.DisposeAll();
			}
			underlays.Clear();
			intercellularDescriptions.DisposeKeysAndClear();
			intercellulars.Clear();
			decoratorDescriptions.DisposeKeysAndClear();
			decoratorsByPosition.Clear();
		}

		/// <summary>
		/// True only when the cell's falling lock is still running and a dying mechanic covers it;
		/// bubbles, hard walls and negative-layer mechanics do not count.
		/// </summary>
		protected bool IsLockedFromFallingByDyingMechanics(IntVector2 position)
		{
			if (!TryGetCell(position, out Cell cell) || cell.lockedFromFallingTimer <= 0.0f) {
				return false;
			}
			foreach (var (otherPosition, otherMechanics) in dyingMechanics) {
				foreach (var mechanic in otherMechanics) {
					if (
						mechanic.InteractionLayer >= 0 &&
						!MechanicFactory.IsBubble(mechanic) &&
						!MechanicFactory.IsHardWall(mechanic)
					) {
						foreach (var otherCell in EnumerateMechanicCells(otherPosition, mechanic)) {
							if (otherCell.Coordinate == position) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Offsets that land off the board or on positions without a cell are skipped, so an edge
		/// mechanic can yield fewer cells than it has parts.
		/// </summary>
		protected IEnumerable<Cell> EnumerateMechanicCells(IntVector2 mechanicPosition, IMechanic mechanic)
		{
			foreach (var offset in mechanic.Parts.Keys) {
				if (TryGetCell(mechanicPosition + offset, out Cell cell)) {
					yield return cell;
				}
			}
		}

		/// <summary>
		/// Chooses spawn targets by priority: first the union of the listed spawn areas,
		/// deduplicated; then every board cell when there is no offset and the spawner position is
		/// not wanted; otherwise the mechanic's rectangle grown by defaultSpawnOffset. Example:
		/// position (3,4), size 2x1 and offset 1x1 give corners (2,3) and (5,5), so 12 targets
		/// listed column by column. Rectangle targets are not checked against the board.
		/// </summary>
		protected List<IntVector2> GetMechanicSpawnTargets(
			IntVector2 mechanicPosition,
			Size mechanicSize,
			Size defaultSpawnOffset,
			IReadOnlyCollection<int> spawnAreaIds,
			bool useSpawnerPosition
		)
		{
			if (spawnAreaIds != null && spawnAreaIds.Count > 0) {
				var ids = spawnAreaIds.SelectMany<int, IntVector2>(GetSpawnAreaParts).Distinct().ToList();
				if (ids.Count > 0) {
					return ids;
				}
			}
			// In case if someone forgot to set SpawnArea param -
			// use all cells from board.
			if (defaultSpawnOffset == Size.Zero && !useSpawnerPosition) {
				return EnumerateCells().Select(c => c.Coordinate).ToList();
			}
			var offset = (IntVector2)defaultSpawnOffset;
			var bounds = new IntRectangle(
				mechanicPosition - offset,
				mechanicPosition + (IntVector2)mechanicSize - IntVector2.One + offset
			);
			var targets = new List<IntVector2>((bounds.Width + 1) * (bounds.Height + 1));
			for (var x = bounds.Left; x <= bounds.Right; x++) {
				for (var y = bounds.Top; y <= bounds.Bottom; y++) {
					targets.Add(new IntVector2(x, y));
				}
			}
			return targets;
		}

		public void StashGoals(IEnumerable<GoalType> goalTypes)
		{
			foreach (var goal in goalTypes) {
				StashGoal(goal);
			}
		}

		public void StashGoal(GoalType goal, int count = 1)
		{
			// Counts start from zero when absent, so two default calls store 2.
			stashedGoalsCount[goal] = count + stashedGoalsCount.GetValueOrDefault(goal);
		}

		public int GetStashedGoalCount(GoalType goal)
		{
			return stashedGoalsCount.GetValueOrDefault(goal);
		}

		public void UnstashGoals(IEnumerable<GoalType> goalTypes)
		{
			foreach (var goal in goalTypes) {
				UnstashGoal(goal);
			}
		}

		/// <summary>
		/// Never stores zero or less: with 3 stashed, unstashing 5 removes the entry, and
		/// GetStashedGoalCount then returns 0. Unknown goals are ignored.
		/// </summary>
		public void UnstashGoal(GoalType goal, int count = 1)
		{
			if (!stashedGoalsCount.TryGetValue(goal, out int stashedCount)) {
				return;
			}
			if (stashedCount > count) {
				stashedGoalsCount[goal] = stashedCount - count;
			} else {
				stashedGoalsCount.Remove(goal);
			}
		}

		public void UnstashAllGoals()
		{
			stashedGoalsCount.Clear();
		}
		
		protected virtual void OnMechanicHit(IMechanic mechanic, MechanicHitData hitData) { }

		/// <summary>
		/// Searches board mechanics, underlays, decorators and intercellulars in that order and
		/// handles only the first place the mechanic is found. There it is removed without disposal
		/// and registered in dyingMechanics under its position. A match-around mechanic reports
		/// completion before the search starts.
		/// </summary>
		protected virtual void OnMechanicBreak(IMechanic breakMechanic, MechanicBreakData breakData)
		{
			if (MechanicFactory.IsMatchAround(breakMechanic)) {
				OnMatchAroundComplete(breakMechanic);
			}
			foreach (var (mechanicPosition, mechanic) in Mechanics) {
				if (mechanic.Equals(breakMechanic)) {
					// Lock intersected cells from falling.
					foreach (var cell in EnumerateMechanicCells(mechanicPosition, mechanic)) {
						cell.LockFromFalling(breakData.FallingTimer);
					}
					// If removal fails, the cells stay locked but nothing is added to
					// dyingMechanics.
					if (TryRemoveMechanic(mechanicPosition, disposeImmediately: false)) {
						dyingMechanics.AppendValueCollectionOrCreate(mechanicPosition, breakMechanic);
					}
					return;
				}
			}
			foreach (var (underlayPosition, underlay) in Underlays) {
				if (TryRemoveUnderlay(underlayPosition, breakMechanic, disposeImmediately: false)) {
					dyingMechanics.AppendValueCollectionOrCreate(underlayPosition, breakMechanic);
					return;
				}
			}
			foreach (var (decoratorPosition, decorators) in Decorators) {
				if (decorators.Contains(breakMechanic)) {
					if (TryRemoveDecorator(decoratorPosition, breakMechanic, disposeImmediately: false)) {
						dyingMechanics.AppendValueCollectionOrCreate(
							decoratorPosition,
							breakMechanic
						);
					}
					return;
				}
			}
			foreach (var (intercellularPosition, _intercellulars) in Intercellulars) {
				foreach (var intercellular in _intercellulars) {
					if (intercellular.Equals(breakMechanic)) {
						if (!TryRemoveIntercellular(
							intercellularPosition, intercellular, disposeImmediately: false
						)) {
							// A failed removal skips the rest of this position's list and the
							// search goes on at the next position.
							break;
						}
						dyingMechanics.AppendValueCollectionOrCreate(
							intercellularPosition,
							breakMechanic
						);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Disposes the mechanic and drops its position entry once that list is empty; the break
		/// ends the enumeration right after dyingMechanics changes.
		/// </summary>
		protected virtual void OnMechanicBroken(IMechanic brokenMechanic)
		{
			foreach (var (mechanicPosition, mechanics) in dyingMechanics) {
				if (mechanics.Remove(brokenMechanic)) {
					brokenMechanic.Dispose();
					if (mechanics.Count == 0) {
						dyingMechanics.Remove(mechanicPosition);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Only a crawler decorator is removed when freed; finding any other decorator ends the
		/// search with no change.
		/// </summary>
		protected virtual void OnMechanicFree(IMechanic mechanic)
		{
			foreach (var (decoratorPosition, decorators) in Decorators) {
				if (decorators.Contains(mechanic)) {
					if (MechanicFactory.IsCrawler(mechanic)) {
						TryRemoveDecorator(decoratorPosition, mechanic, disposeImmediately: false);
					}
					break;
				}
			}
		}
	}
}
