/*
 * Reacts to events raised by board mechanics and applies their effects to cells. A mystery bag's
 * chosen spawn becomes a blocker, extra, item kind or bonus on one cell. Walkers, plague and
 * moving hard trash move or damage neighbouring cells, and trash-pack and pad-pack projectiles
 * pick target cells. Most handlers find the sender by scanning Mechanics for the entry equal to
 * it, take its position plus the direction offset as the target cell, and stop at the first match.
 * A "moving"/"expanding" handler reserves the target through cellRaceResolver under a tag, and the
 * matching "moved"/"expanded" handler frees it, so the two must be called in that order for the
 * same step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common.Extra;
using Match3.Game.Extensions;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class PlayBoard
	{
		/// <summary>
		/// Level-based cases derive the level from the offset to the first member of their group.
		/// If ObstacleLv1..ObstacleLv5 are declared consecutively, ObstacleLv3 gives 1 + 2 = 3.
		/// When the factory or blocker setup fails, the extra is never added to cell.Extras, but
		/// any item already generated or cleared stays that way.
		/// </summary>
		private void ApplyMysteryBagSpawn(MysteryBagSpawn spawn, Cell cell)
		{
			switch (spawn)
			{
				case MysteryBagSpawn.Chain:
				case MysteryBagSpawn.DoubleChain:
					{
						// Chains are placed over an item, so an empty cell first gets a random
						// item; an existing item is kept.
						cell.Item ??= GenerateRandomItem();
						// DoubleChain gives 2 chains, Chain gives 1.
						var chains = spawn == MysteryBagSpawn.DoubleChain ? 2 : 1;
						var extra = new ChainExtra(chains, false);
						if (!MechanicFactory.TryCreate(mechanicsContainer, extra, out var mechanic))
						{
							break;
						}
						if (!TrySetupBlocker(cell.Position, mechanic, CellBlocker.Chain, extra))
						{
							break;
						}
						cell.Extras.Add(extra);
						break;
					}
				case MysteryBagSpawn.ObstacleLv1:
				case MysteryBagSpawn.ObstacleLv2:
				case MysteryBagSpawn.ObstacleLv3:
				case MysteryBagSpawn.ObstacleLv4:
				case MysteryBagSpawn.ObstacleLv5:
					{
						// The item kind is reset before the item reference is dropped, so the
						// obstacle takes a cell with no content.
						ReplaceItemKind(cell, ItemKind.None);
						cell.Item = null;
						var level = 1 + (int)spawn - (int)MysteryBagSpawn.ObstacleLv1;
						var extra = new ObstacleExtra(level);
						if (!MechanicFactory.TryCreate(mechanicsContainer, extra, out var mechanic))
						{
							break;
						}
						if (!TrySetupBlocker(cell.Position, mechanic, CellBlocker.Obstacle, extra))
						{
							break;
						}
						cell.Extras.Add(extra);
						break;
					}
				// Both evil sticker levels only clear the item; no extra or blocker is created
				// here.
				case MysteryBagSpawn.EvilStickerLv2:
					ReplaceItemKind(cell, ItemKind.None);
					cell.Item = null;
					break;
				case MysteryBagSpawn.EvilStickerLv3:
					ReplaceItemKind(cell, ItemKind.None);
					cell.Item = null;
					break;
				// Ice cube and desert set the blocker value directly without creating a mechanic;
				// like chains, they keep or generate an item.
				case MysteryBagSpawn.IceCube:
					cell.Item ??= GenerateRandomItem();
					cell.blocked = CellBlocker.IceCube3;
					break;
				case MysteryBagSpawn.GravityCapLv1:
				case MysteryBagSpawn.GravityCapLv2:
					{
						cell.Item ??= GenerateRandomItem();
						var level = 1 + (int)spawn - (int)MysteryBagSpawn.GravityCapLv1;
						var extra = new GravityCapExtra(level);
						if (!MechanicFactory.TryCreate(mechanicsContainer, extra, out var mechanic))
						{
							break;
						}
						// Gravity caps and hard bricks register under CellBlocker.Reserved rather
						// than a dedicated blocker value.
						if (!TrySetupBlocker(cell.Position, mechanic, CellBlocker.Reserved, extra))
						{
							break;
						}
						cell.Extras.Add(extra);
						break;
					}
				case MysteryBagSpawn.HardBrickLv1:
				case MysteryBagSpawn.HardBrickLv2:
				case MysteryBagSpawn.HardBrickLv3:
					{
						ReplaceItemKind(cell, ItemKind.None);
						cell.Item = null;
						var level = 1 + (int)spawn - (int)MysteryBagSpawn.HardBrickLv1;
						var extra = new HardBrickExtra(level);
						if (!MechanicFactory.TryCreate(mechanicsContainer, extra, out var mechanic))
						{
							break;
						}
						if (!TrySetupBlocker(cell.Position, mechanic, CellBlocker.Reserved, extra))
						{
							break;
						}
						cell.Extras.Add(extra);
						break;
					}
				case MysteryBagSpawn.Desert:
					cell.Item ??= GenerateRandomItem();
					cell.blocked = CellBlocker.Desert;
					break;
				// Galantine levels map one-to-one onto blocker values and leave the cell's item
				// untouched.
				case MysteryBagSpawn.GalantineLv1:
					cell.blocked = CellBlocker.Galantine1;
					break;
				case MysteryBagSpawn.GalantineLv2:
					cell.blocked = CellBlocker.Galantine2;
					break;
				case MysteryBagSpawn.GalantineLv3:
					cell.blocked = CellBlocker.Galantine3;
					break;
				case MysteryBagSpawn.GalantineLv4:
					cell.blocked = CellBlocker.Galantine4;
					break;
				case MysteryBagSpawn.GalantineLv5:
					cell.blocked = CellBlocker.Galantine5;
					break;
				case MysteryBagSpawn.PlagueLv1:
				case MysteryBagSpawn.PlagueLv2:
					{
						// A cell already under plague is skipped, so no second plague mechanic is
						// registered on it.
						if (cell.IsPlague)
						{
							break;
						}

						var level = 1 + (int)spawn - (int)MysteryBagSpawn.PlagueLv1;
						var extra = new PlagueExtra(level);
						if (!MechanicFactory.TryCreate(mechanicsContainer, extra, out var plague))
						{
							// The mechanic is disposed on either failure because it will not be
							// registered anywhere.
							plague?.Dispose();
							break;
						}
						if (!TrySetupBlocker(cell.Coordinate, plague, CellBlocker.Reserved, extra))
						{
							plague.Dispose();
							break;
						}
						cell.Extras.Add(extra);
						// Subscribing the new plague to the expand handlers is what lets it spread
						// further.
						plague.Expanding += OnPlagueExpanding;
						plague.Expanded += OnPlagueExpanded;
						plagueManager.Register(cell.Coordinate, plague);
						if (cell.Item == null)
						{
							break;
						}
						// The item under new plague is consumed with a plague damage reason that
						// has no source; bubble content also takes the same hit.
						var hit = new Match3.Game.Mechanics.CellMechanic.CellContentHit(DamageReason.FromPlague(null));
						Die(cell, hit.DamageReason, BreakType.PlagueConsumption);
						if (!MechanicFactory.IsBubble(cell.Content))
						{
							break;
						}
						cell.Content.TryHit(hit);
						break;
					}
				// Trash and bonus cases replace the item kind in place. Bonus cases also raise
				// OnBonusSpawned with the replaced item and set playMatchSoundOfType to that kind.
				case MysteryBagSpawn.Trash1:
					ReplaceItemKind(cell, ItemKind.ItemTrash1Kind);
					break;
				case MysteryBagSpawn.Trash2:
					ReplaceItemKind(cell, ItemKind.ItemTrash2Kind);
					break;
				case MysteryBagSpawn.Trash3:
					ReplaceItemKind(cell, ItemKind.ItemTrash3Kind);
					break;
				case MysteryBagSpawn.HorLineBonus:
					ReplaceItemKind(cell, ItemKind.HorizontalBomb);
					OnBonusSpawned?.Invoke(cell.Item);
					playMatchSoundOfType = ItemKind.HorizontalBomb;
					break;
				case MysteryBagSpawn.VerLineBonus:
					ReplaceItemKind(cell, ItemKind.VerticalBomb);
					OnBonusSpawned?.Invoke(cell.Item);
					playMatchSoundOfType = ItemKind.VerticalBomb;
					break;
				case MysteryBagSpawn.AreaBomb:
					ReplaceItemKind(cell, ItemKind.AreaBomb);
					OnBonusSpawned?.Invoke(cell.Item);
					playMatchSoundOfType = ItemKind.AreaBomb;
					break;
				case MysteryBagSpawn.Kite:
					ReplaceItemKind(cell, ItemKind.Kite);
					OnBonusSpawned?.Invoke(cell.Item);
					playMatchSoundOfType = ItemKind.Kite;
					break;
				case MysteryBagSpawn.Lightning:
					ReplaceItemKind(cell, ItemKind.ItemFlashBombKind);
					OnBonusSpawned?.Invoke(cell.Item);
					playMatchSoundOfType = ItemKind.ItemFlashBombKind;
					break;
			}
		}

		/// <summary>
		/// Cancels the walker's step when the target cell is off the board, locked by a longboard
		/// or already reserved by another walker move. If the walker is not found in Mechanics,
		/// nothing is done and the step is not cancelled.
		/// </summary>
		protected override void OnWalkerMoving(IWalker walker, Direction direction, System.ComponentModel.CancelEventArgs eventArgs)
		{
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(walker))
				{
					continue;
				}
				if (!TryGetCell(position + direction.ToIntVector(), out var cell) || cell.isLockedByLongboard ||
				    !cellRaceResolver.CanReserve(cell.Coordinate, reserveByWalkerMovingTag))
				{
					eventArgs.Cancel = true;
					return;
				}
				// Walker targets are not reserved, so they are damaged without blocking other
				// reservations.
				var isTarget = MechanicFactory.IsWalkerTarget(cell.Content);
				if (!isTarget)
				{
					cellRaceResolver.TryReserve(cell.Coordinate, reserveByWalkerMovingTag);
				}

				var config = Match3GlobalEnvironment.Instance.Config;
				// Damage to the target's content is delayed by one of two configured delays,
				// depending on whether the content is a walker target.
				var deltaTime = isTarget ? config.WalkerDamageDelayTarget : config.WalkerDamageDelayDefault;
				var damageReason = walker.CreateDamage(direction);
				// The inverse direction is the side of the target cell that faces the walker;
				// intercellular content there breaks at once.
				cell.AutoBreakIntercellular(0, damageReason, direction.Inverse(), BreakType.Walker);
				cell.AutoBreak(deltaTime, damageReason, BreakType.Walker);
				cell.LockFromFalling(0.5f);
				// The walker's own current cell is also broken immediately; GetCellSafe may give
				// null, which skips it.
				GetCellSafe(position)?.AutoBreak(0, damageReason, BreakType.Walker);
				InvalidateCellValueness();
				return;
			}
		}
		
		/// <summary>
		/// Frees the reservation made in OnWalkerMoving, then moves the walker mechanic into the
		/// new cell.
		/// </summary>
		protected override void OnWalkerMoved(IWalker walker, Direction direction)
		{
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(walker))
				{
					continue;
				}
				var newWalkerPosition = position + direction.ToIntVector();
				cellRaceResolver.Free(newWalkerPosition, reserveByWalkerMovingTag);
				TryMoveMechanicDirectly(position, newWalkerPosition);
				return;
			}
		}

		/// <summary>
		/// Consumes the neighbour's content, locks it from falling for the configured time and
		/// reserves it under the common spawn tag. Nothing spawns into it until OnPlagueExpanded
		/// frees it.
		/// </summary>
		protected override void OnPlagueExpanding(IPlague plagueSource, Direction direction)
		{
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(plagueSource))
				{
					continue;
				}
				var hit = new Match3.Game.Mechanics.CellMechanic.CellContentHit(DamageReason.FromPlague(null));
				var cell = GetCellSafe(position + direction.ToIntVector());
				Die(cell, hit.DamageReason, BreakType.PlagueConsumption);
				if (MechanicFactory.IsBubble(cell.Content))
				{
					cell.Content.TryHit(hit);
				}

				cell.LockFromFalling(Match3GlobalEnvironment.Instance.Config.PlagueTargetCellLockFromFalling);
				cellRaceResolver.TryReserve(cell.Coordinate, reserveByCommonSpawnTag);
				return;
			}
		}

		/// <summary>
		/// Frees the reservation, then plants a new default-level plague in the target cell, wired
		/// to the same handlers and registered with plagueManager. If creation or blocker setup
		/// fails, nothing is added, but cell valueness is still invalidated. If the target cell
		/// does not exist, the method returns without invalidating.
		/// </summary>
		protected override void OnPlagueExpanded(IPlague plagueSource, Direction direction)
		{
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(plagueSource))
				{
					continue;
				}
				var plagueCellPosition = position + direction.ToIntVector();
				cellRaceResolver.Free(plagueCellPosition, reserveByCommonSpawnTag);
				if (!TryGetCell(plagueCellPosition, out var targetCell))
				{
					return;
				}
				var extra = new PlagueExtra();
				if (MechanicFactory.TryCreate(mechanicsContainer, extra, out var plague))
				{
					if (TrySetupBlocker(targetCell.Coordinate, plague, CellBlocker.Reserved, extra))
					{
						targetCell.Extras.Add(extra);
						plague.Expanding += OnPlagueExpanding;
						plague.Expanded += OnPlagueExpanded;
						plagueManager.Register(targetCell.Coordinate, plague);
					}
				}
				InvalidateCellValueness();
				return;
			}
		}
		
		/// <summary>
		/// Colours come first from marble items on the board that a colour damager can hit. Only if
		/// none qualify does it fall back to marble kinds listed in spawner entries that are also
		/// in allowedItems. The result may be empty.
		/// </summary>
		protected override IReadOnlyCollection<ItemKind> OnMarbleDamagerRequestColors()
		{
			var availableColors = new HashSet<ItemKind>();
			foreach (var item in EnumerateItems())
			{
				if (!item.IsMarble || !CanIdleCellBeHitByColorDamager(item.cell, item.kind))
				{
					continue;
				}

				availableColors.Add(item.kind);
			}
			if (availableColors.Count > 0)
			{
				return availableColors;
			}
			foreach (var cell in spawns.Select(GetCell))
			{
				if (!CellExtraFactory.TryGet<SpawnerExtra>(cell.Extras, out var extra))
				{
					continue;
				}
				foreach (var spawnerData in extra.Entries)
				{
					if (!spawnerData.SpawnKind.TryGetItem(out var kind) || !kind.IsMarble() || !allowedItems.Contains(kind))
					{
						continue;
					}
					availableColors.Add(kind);
				}
			}
			return availableColors;
		}
		
		/// <summary>
		/// Returns the group replacement for a random colour placeholder, or default(ItemKind) when
		/// it has no mapping.
		/// </summary>
		protected override ItemKind OnMarbleDamagerRequestRandomColorGroup(ItemKind randomColor) => randomGroupReplacements.GetValueOrDefault(randomColor);

		/// <summary>
		/// An undefined direction or an already cancelled move is ignored. If the mechanic is not
		/// found, the move is cancelled. Otherwise the target cell's item plays a swap animation
		/// named after the inverse direction.
		/// </summary>
		protected override void OnHardTrashMoving(IMovingHardTrash movingHardTrash, Direction direction, System.ComponentModel.CancelEventArgs eventArgs)
		{
			if (Direction.Undefined == direction || eventArgs.Cancel)
			{
				return;
			}
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(movingHardTrash))
				{
					continue;
				}
				var targetCell = GetCellSafe(position + direction.ToIntVector());
				AnimateItem(targetCell.Item, GetItemAnimationWidgetId(targetCell.Item.kind),
					$"SnailSwap{direction.Inverse()}",
					BoardLayer.SwappingItem);
				InvalidateCellValueness();
				return;
			}
			eventArgs.Cancel = true;
		}

		/// <summary>
		/// Stops the target item's animation before the swaps. It then exchanges chips, items and
		/// item positions, so the trash and the displaced item trade cells.
		/// </summary>
		protected override void OnHardTrashMoved(IMovingHardTrash movingHardTrash, Direction direction, System.ComponentModel.CancelEventArgs eventArgs)
		{
			if (eventArgs.Cancel)
			{
				return;
			}
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(movingHardTrash))
				{
					continue;
				}
				var sourceCell = GetCellSafe(position);
				var targetCell = GetCellSafe(position + direction.ToIntVector());
				UnAnimateItem(targetCell.Item);
				SwapChips(sourceCell, targetCell);
				SwapItems(sourceCell, targetCell);
				SwapPositions(sourceCell.Item, targetCell.Item);
				InvalidateCellValueness();
				return;
			}
		}

		/// <summary>
		/// Delegates projectile creation to projectileManager.
		/// </summary>
		public override bool TryGetProjectile(string id, int length, Direction direction, out Projectile projectile)
		{
			return projectileManager.TryCreate(id, length, direction, out projectile);
		}
		
		/// <summary>
		/// Picks one target cell for a trash-pack projectile. It first finds the trash cell among
		/// the targets nearest to the pack, falling back to the pack's own coordinate when there is
		/// none. It then groups the spawnable targets by priority and measures each one's distance
		/// from that trash cell. When nothing can be reserved, no target is pushed.
		/// </summary>
		private void HandleTrashPackPart(IMechanic trashPack, IMechanicPart projectile)
		{
			Cell sourceCell = null;

			// A cell used by the spawner passes at once; any other cell must be free of blockers,
			// locks, pending damage and every trash kind, and be reservable.
			bool CanSpawnTo(Cell candidate) =>
				UsedBySpawner(candidate) ||
				(candidate != sourceCell &&
				 candidate.blocked == CellBlocker.None &&
				 !candidate.isLockedByLongboard &&
				 !candidate.IsDying &&
				 !candidate.DamagePending &&
				 !MechanicFactory.IsTrash(candidate.Content) &&
				 !MechanicFactory.IsHardTrash(candidate.Content) &&
				 !MechanicFactory.IsMovingHardTrash(candidate.Content) &&
				 !MechanicFactory.IsTrashInnateLevelOne(candidate.Content) &&
				 !MechanicFactory.IsTrashInnateLevelTwo(candidate.Content) &&
				 cellRaceResolver.CanReserve(candidate.Coordinate, reserveByCommonSpawnTag) &&
				 !IsLockedFromFallingByDyingMechanics(candidate.Coordinate));

			// Allows the cell under the source when spawning there is permitted and the mechanic
			// found at it is the source itself at level 0.
			bool UsedBySpawner(Cell candidate)
			{
				return projectile.AllowSpawnUnderSource && TryFindMechanic(candidate.Coordinate, out var position, out var mechanic) &&
				       position == sourceCell.Coordinate &&
				       ((IMechanicTarget)mechanic).Level == 0;
			}
			
			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(trashPack))
				{
					continue;
				}
				sourceCell = GetCell(position);
				break;
			}
			if (sourceCell == null)
			{
				return;
			}
			var targets = GetMechanicSpawnTargets(sourceCell.Coordinate, trashPack.Size, projectile.DefaultSpawnOffset, projectile.SpawnAreasIds, projectile.AllowSpawnUnderSource);
			var minDistance = int.MaxValue;
			var nearestTrashPosition = sourceCell.Coordinate;
			foreach (var target in targets)
			{
				if (!TryGetCell(target, out var cell) || !MechanicFactory.IsTrash(cell.Content))
				{
					continue;
				}
				var distance = (target - sourceCell.Position).ManhattanLength();
				// A strict comparison means ties go to the later target: two distances of 3 leave
				// the second cell as nearest.
				if (distance > minDistance)
				{
					continue;
				}
				minDistance = distance;
				nearestTrashPosition = cell.Coordinate;
			}
			var groupedTraget = new Dictionary<SpawnPriorityType, List<(IntVector2 Position, int Distance)>>();
			foreach (var target in targets)
			{
				if (!TryGetCell(target, out var cell) || !CanSpawnTo(cell))
				{
					continue;
				}
				// Cells holding a non-marble item fit no group and are never chosen.
				var entry = (cell.Coordinate, (target - nearestTrashPosition).ManhattanLength());
				if (cell.Item == null)
				{
					groupedTraget.AppendValueCollectionOrCreate(SpawnPriorityType.EmptyOrWithButterCells, entry);
				}
				else if (cell.Item.IsMarble)
				{
					if (ContainsGoal(BoardGoal.GetGoalType(cell.Item.kind)))
					{
						groupedTraget.AppendValueCollectionOrCreate(SpawnPriorityType.GoalItemsCells, entry);
					}
					else if (cell.hasButter)
					{
						groupedTraget.AppendValueCollectionOrCreate(SpawnPriorityType.EmptyOrWithButterCells, entry);
					}
					else
					{
						groupedTraget.AppendValueCollectionOrCreate(SpawnPriorityType.NoneGoalItemsCells, entry);
					}
				}
			}
			// Groups are tried in this order. A missing group is skipped, but an empty one ends
			// the whole search.
			foreach (var priority in new[]
			         {
				         SpawnPriorityType.NoneGoalItemsCells, SpawnPriorityType.EmptyOrWithButterCells, SpawnPriorityType.GoalItemsCells
			         })
			{
				if (!groupedTraget.TryGetValue(priority, out var priorityTargets))
				{
					continue;
				}
				if (priorityTargets.Count == 0)
				{
					break;
				}

				// Popped candidates that fail reservation are discarded, and the next pop is
				// tried.
				while (TryPopRandomWithMaxDistance(priorityTargets, out var target, out _))
				{
					if (!cellRaceResolver.TryReserve(target, reserveByCommonSpawnTag))
					{
						continue;
					}
					projectile.PushTargetPosition(target);
					return;
				}
			}
		}

		/// <summary>
		/// Shuffles the spawn targets and takes the first eligible one not already in
		/// reservedByProjectile. Add rejects duplicates, so each cell is used once per set. The
		/// chosen cell is reserved under the underlay spawn tag, with the result ignored, and
		/// pushed to the projectile.
		/// </summary>
		private void HandlePadPackPart(IMechanic padPack, IMechanicPart projectile, ISet<IntVector2> reservedByProjectile)
		{
			Cell sourceCell = null;

			foreach (var (position, mechanic) in Mechanics)
			{
				if (!mechanic.Equals(padPack))
				{
					continue;
				}
				sourceCell = GetCell(position);
				break;
			}
			if (sourceCell == null)
			{
				return;
			}

			var sourcePosition = sourceCell.Coordinate;
			
			// Excludes the source cell, longboard-locked cells and cells holding either infinity
			// extra, unless the cell is used by the spawner.
			bool CanSpawnTo(Cell candidate) =>
				UsedBySpawner(candidate) ||
				(candidate.Coordinate != sourcePosition &&
				 !candidate.isLockedByLongboard &&
				 !CellExtraFactory.Contains<InfinityMarbleDamagerExtra>(candidate.Extras) &&
				 !CellExtraFactory.Contains<InfinitySlicesExtra>(candidate.Extras));
			
			bool UsedBySpawner(Cell candidate)
			{
				return projectile.AllowSpawnUnderSource && TryFindMechanic(candidate.Coordinate, out var position, out var mechanic) &&
				       position == sourceCell.Coordinate &&
				       ((IMechanicTarget)mechanic).Level == 0;
			}

			var targets = GetMechanicSpawnTargets(sourcePosition, padPack.Size, projectile.DefaultSpawnOffset, projectile.SpawnAreasIds, projectile.AllowSpawnUnderSource);
			targets.Randomize();
			foreach (var target in targets)
			{
				if (!TryGetCell(target, out var cell) || !CanSpawnTo(cell) || !reservedByProjectile.Add(target))
				{
					continue;
				}
				cellRaceResolver.TryReserve(target, reserveByUnderlaySpawnTag);
				projectile.PushTargetPosition(target);
				return;
			}
		}
	}
}
