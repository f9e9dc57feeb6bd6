/*
 * Builds blockers and chips from each cell's extra data and records a description per mechanic, so
 * any covered cell can be traced back to its mechanic and description. CreateBlockersInCells
 * parses every cell first, sets up fixed blockers at once and queues the rest, while walker paths
 * are installed as decorators straight away. CreateChipsInCells only queues chips.
 * SetupPendingMechanics must run afterwards: it installs queued chips, then queued blockers, then
 * queued intercellulars, clearing each queue. The counting methods visit every cell, using the
 * live mechanic where one is keyed at that coordinate and falling back to the raw extras
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;
using Yuzu;
using Match3.Game.Common.Extra.SpawnEntries;

namespace Match3.Game
{
	public partial class Board : LogicBoard, Cyvinix.Core1.Common.Utils.IContextSeeker, ILinkerResolver, ILayeredRenderer, ISpawnResolver
	{
		/// <summary>
		/// Keyed by mechanic instance. TrySetupBlocker fills it and TryFindBlocker reads it, so a
		/// mechanic with no entry here is not reported as a blocker.
		/// </summary>
		protected readonly Dictionary<IMechanic, BlockerDescription> blockerDescriptions = new Dictionary<IMechanic, BlockerDescription>();
		/// <summary>
		/// Non-fixed blockers wait here until SetupPendingMechanics. IsOnlyWrapperPended also scans
		/// this list while it is filled.
		/// </summary>
		private readonly List<BlockerDescription> pendingBlockers = new List<BlockerDescription>();
		/// <summary>
		/// TryFindMechanic first resolves the cell to a mechanic and the position it reports. The
		/// call succeeds only if that mechanic also has a blocker description, so a mechanic such
		/// as a chip gives false with blocker set to null.
		/// </summary>
		public bool TryFindBlocker(IntVector2 cellPosition, out IntVector2 blockerPosition, out IBlocker blocker)
		{
			if (TryFindMechanic(cellPosition, out blockerPosition, out var mechanic) && blockerDescriptions.TryGetValue(mechanic, out var blockerDescription))
			{
				blocker = blockerDescription.Blocker;
				return true;
			}
			blocker = null;
			return false;
		}
		protected bool TrySetupBlocker(IntVector2 position, IBlocker blocker, CellBlocker legacyBlocker, ICellExtraData extra) => TrySetupBlocker(new BlockerDescription(position, blocker, legacyBlocker, extra));
		protected bool TrySetupBlocker(BlockerDescription description)
		{
			// TryAdd returns false when this blocker already has an entry. The existing entry is
			// kept, and the flag records that this call did not add it.
			bool extraMechanicDescription = !blockerDescriptions.TryAdd(description.Blocker, description);
			if (TrySetupMechanic(description.Position, description.Blocker))
				return true;
			// On a failed setup, only an entry added by this call is removed, so an earlier
			// registration of the same blocker survives.
			if (!extraMechanicDescription)
				blockerDescriptions.Remove(description.Blocker);
			return false;
		}

		/// <param name="selector">If null, all mechanics considered</param>
		public int GetMechanicsCount<TExtra>(Func<IMechanic, bool> selector, bool currentAreaOnly = false) where TExtra : ICellExtraData
		{
			// For each cell, a keyed mechanic accepted by the selector counts as one. Otherwise
			// the cell adds its number of TExtra extras. For example, a rejected mechanic in a
			// cell with two TExtra extras adds 2.
			int mechanicsOnBoard = 0;
			foreach (Cell cell in EnumerateCells())
			{
				// With currentAreaOnly, cells not flagged isLongboardExclusive are skipped.
				if (currentAreaOnly && !cell.isLongboardExclusive)
					continue;
				if (Mechanics.TryGetValue(cell.Coordinate, out IMechanic mechanic))
				{
					// A null selector makes the expression fall to true, so every mechanic is
					// accepted.
					if (selector?.Invoke(mechanic) ?? true)
					{
						mechanicsOnBoard += 1;
						continue;
					}
				}
				// There can be no MechanicDescription because mechanic is unknown
				mechanicsOnBoard += CellExtraFactory.CountOf<TExtra>(cell.Extras);
			}
			return mechanicsOnBoard;
		}

		/// <param name="selector">If null, all mechanics considered</param>
		public int GetMechanicTargetsLeft<TExtra>(Func<IMechanic, bool> selector, bool currentAreaOnly = false) where TExtra : MechanicExtra
		{
			// Sums TargetsLeft of accepted live mechanics, and for other cells the default target
			// count of the type named by a TExtra extra. Live mechanics with 3 and 1 targets plus
			// an unbuilt extra whose type defaults to 5 give 9.
			int mechanicsOnBoard = 0;
			foreach (Cell cell in EnumerateCells())
			{
				if (currentAreaOnly && !cell.isLongboardExclusive)
					continue;
				if (Mechanics.TryGetValue(cell.Coordinate, out IMechanic mechanic))
				{
					if (selector?.Invoke(mechanic) ?? true)
					{
						mechanicsOnBoard += mechanic.TargetsLeft;
						continue;
					}
				}
				// There can be no MechanicDescription because mechanic is unknown
				if (CellExtraFactory.TryGet(cell.Extras, out TExtra mechanicExtra) &&
					MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(mechanicExtra.ExtraId, out IMechanicType mechanicType))
				{
					// If the extra is missing or its type id is not available, the cell adds
					// nothing.
					mechanicsOnBoard += mechanicType.GetDefaultTargetCount();
				}
			}
			return mechanicsOnBoard;
		}

		protected virtual void CreateBlockers() => CreateBlockersInCells(EnumerateCells());

		protected void CreateBlockersInCells(IEnumerable<Cell> cells)
		{
			// Descriptions from all cells are gathered before any setup, so fixed blockers are
			// installed only after every cell's extras have been parsed.
			List<BlockerDescription> interpretation = new List<BlockerDescription>();
			foreach (Cell cell in cells)
			{
				if (TryCreateBlockers(cell.Coordinate, cell.Extras, out List<BlockerDescription> descriptions))
				{
					interpretation.AddRange(descriptions);
				}

				// Walker paths skip the pending queue and are set up as decorators immediately. A
				// false result from TrySetupDecorator is ignored.
				if (CellExtraFactory.TryGetAll(cell.Extras, out List<WalkerPathExtra> walkerPathExtras))
				{
					foreach (WalkerPathExtra walkerPathExtra in walkerPathExtras)
					{
						// Get mechanic from path extra
						if (MechanicFactory.TryCreate(mechanicsContainer, walkerPathExtra, out IWalkerPath walkerPath))
						{
							TrySetupDecorator(cell.Coordinate, walkerPath, walkerPathExtra);
						}
					}
				}
			}
			foreach (var blockerDescription in interpretation)
			{
				// Blocker should wait until all other mechanics will be setup to ensure that blocker will call TrySetupMechanic
				if (blockerDescription.Blocker.IsFixed)
				{
					TrySetupBlocker(blockerDescription);
				}
				else
				{
					pendingBlockers.Add(blockerDescription);
				}
			}
		}

		protected bool TryCreateBlockers(IntVector2 position, List<ICellExtraData> extras, out List<BlockerDescription> descriptions)
		{
			// descriptions stays null until the first mechanic is created and passed to
			// Toolbox.CreateListAndAdd by ref.
			descriptions = null;
			// A cell with no extras returns false at once, leaving descriptions null.
			if (extras.Count == 0)
				return false;

			// The extra types are checked in this fixed order, and descriptions keep that order.
			// Each extra the factory turns into a mechanic adds one description. Obstacle and
			// Chain get their own CellBlocker kinds, and the rest use Reserved.
			if (CellExtraFactory.TryGet(extras, out CrawlerAreaExtra crawlerAreaExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, crawlerAreaExtra, out ICrawlerArea crawlerArea))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, crawlerArea, CellBlocker.Reserved, crawlerAreaExtra));
				}
			}
			
			if (CellExtraFactory.TryGet(extras, out HardBrickExtra hardBrickExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, hardBrickExtra, out IBlocker hardBrick))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, hardBrick, CellBlocker.Reserved, hardBrickExtra));
				}
			}
			
			if (CellExtraFactory.TryGet(extras, out ObstacleExtra obstacleExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, obstacleExtra, out IBlocker obstacle))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, obstacle, CellBlocker.Obstacle, obstacleExtra));
				}
			}

			if (CellExtraFactory.TryGet(extras, out ChainExtra chainExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, chainExtra, out IBlocker chain))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, chain, CellBlocker.Chain, chainExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out SurpriseBoxExtra surpriseBoxExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, surpriseBoxExtra, out IBlocker surpriseBox))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, surpriseBox, CellBlocker.Reserved, surpriseBoxExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out MatchAroundExtra matchAroundExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, matchAroundExtra, out IMatchAround matchAround))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, matchAround, CellBlocker.Reserved, matchAroundExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out HoodedQuadSlicesExtra hoodedQuadSlicesExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, hoodedQuadSlicesExtra, out IHoodedQuadSlices quadSlices))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, quadSlices, CellBlocker.Reserved, hoodedQuadSlicesExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out ColorQuadSlicesExtra colorQuadSlicesExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, colorQuadSlicesExtra, out IColorQuadSlices colorQuadSlices))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, colorQuadSlices, CellBlocker.Reserved, colorQuadSlicesExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out GravityCapExtra gravityCapExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, gravityCapExtra, out IBlocker gravityCap))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, gravityCap, CellBlocker.Reserved, gravityCapExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out WalkerTargetExtra walkerTargetExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, walkerTargetExtra, out IWalkerTarget walkerTarget))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, walkerTarget, CellBlocker.Reserved, walkerTargetExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out TrashPackExtra trashpackExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, trashpackExtra, out ITrashPack trashpack))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, trashpack, CellBlocker.Reserved, trashpackExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out WalkerExtra walkerExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, walkerExtra, out IWalker walker))
				{
					// Walker movement events are wired when the walker is created, before it is
					// set up on the board.
					walker.Moving += OnWalkerMoving;
					walker.Moved += OnWalkerMoved;
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, walker, CellBlocker.Reserved, walkerExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out CoverFoldExtra coverFoldExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, coverFoldExtra, out ICoverFold coverFold))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, coverFold, CellBlocker.Reserved, coverFoldExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out ColorBrickExtra colorBrickExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, colorBrickExtra, out IBlocker colorBrick))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, colorBrick, CellBlocker.Reserved, colorBrickExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out PlagueExtra plagueExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, plagueExtra, out IPlague plague))
				{
					// The plague's expansion events are routed to the board's handlers from
					// creation on.
					plague.Expanding += OnPlagueExpanding;
					plague.Expanded += OnPlagueExpanded;
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, plague, CellBlocker.Reserved, plagueExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out InfinityMarbleDamagerExtra marbleDamagerExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, marbleDamagerExtra, out IColorDamager marbleDamager))
				{
					// The damager obtains available colors and random color groups from the board
					// through these events.
					marbleDamager.RequestAvailableColors += OnMarbleDamagerRequestColors;
					marbleDamager.RequestRandomColorGroup += OnMarbleDamagerRequestRandomColorGroup;
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, marbleDamager, CellBlocker.Reserved, marbleDamagerExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out BubblePackExtra bubblePackExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, bubblePackExtra, out IBubblePack bubblepack))
				{
					// Goal parts are stashed when the pack is created, before its setup is
					// attempted.
					StashGoals(bubblepack.GetGoalParts());
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, bubblepack, CellBlocker.Reserved, bubblePackExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out InfinitySlicesExtra infinitySlicesExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, infinitySlicesExtra, out IInfinitySlices infinitySlices))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, infinitySlices, CellBlocker.Reserved, infinitySlicesExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out LinkedBrickExtra linkedBrickExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, linkedBrickExtra, out ILinkedBrick linkedBrick))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, linkedBrick, CellBlocker.Reserved, linkedBrickExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out HardQuadSlicesExtra hardQuadSlicesExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, hardQuadSlicesExtra, out IBlocker hardQuadSlices))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, hardQuadSlices, CellBlocker.Reserved, hardQuadSlicesExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out PadPackExtra padPackExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, padPackExtra, out IPadPack padPack))
				{
					// Pad packs, like bubble packs, stash their goal parts at creation time.
					StashGoals(padPack.GetGoalParts());
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, padPack, CellBlocker.Reserved, padPackExtra));
				}
			}
			if (CellExtraFactory.TryGet(extras, out SyncLinkedBrickExtra syncLinkedBrickExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, syncLinkedBrickExtra, out ISyncLinkedBrick syncLinkedBrick))
				{
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, syncLinkedBrick, CellBlocker.Reserved, syncLinkedBrickExtra));
				}
			}
			// MarbleDamagerExtra also yields an IColorDamager and is wired to the same color
			// handlers as the infinity variant.
			if (CellExtraFactory.TryGet(extras, out MarbleDamagerExtra linkedMarbleDamagerExtra))
			{
				if (MechanicFactory.TryCreate(mechanicsContainer, linkedMarbleDamagerExtra, out IColorDamager colorDamager))
				{
					colorDamager.RequestAvailableColors += OnMarbleDamagerRequestColors;
					colorDamager.RequestRandomColorGroup += OnMarbleDamagerRequestRandomColorGroup;
					Toolbox.CreateListAndAdd(ref descriptions, new BlockerDescription(position, colorDamager, CellBlocker.Reserved, linkedMarbleDamagerExtra));
				}
			}

			// If no list was ever created, descriptions?.Count is null, the comparison is false,
			// and the method returns false.
			return descriptions?.Count > 0;
		}

		protected virtual void SetupPendingMechanics()
		{
			// Chips are installed before blockers and intercellulars, and each queue is cleared
			// after its loop so a later call does not set up the same description twice.
			foreach (var chipDescription in pendingChips)
			{
				if (TrySetupChip(chipDescription) && TryGetCell(chipDescription.Position, out Cell cell))
				{
					// Freeze state is reset only when setup succeeded and the cell exists. A cell
					// counts as galantine if it is currently or originally galantine.
					chipDescription.Chip.ResetFreeze(cell.IsItemFrozen, cell.IsGalantine || cell.IsOriginallyGalantine);
				}
			}
			pendingChips.Clear();
			foreach (var blockerDescription in pendingBlockers)
			{
				TrySetupBlocker(blockerDescription);
			}
			pendingBlockers.Clear();
			foreach (var intercellularDescription in pendingIntercellulars)
			{
				TrySetupIntercellular(intercellularDescription);
			}
			pendingIntercellulars.Clear();
		}

		protected bool IsOnlyWrapperPended(IntVector2 position)
		{
			// The result is true only if at least one pending blocker covers the position and
			// every covering blocker is a wrapper. Covers {wrapper} gives true, {wrapper,
			// non-wrapper} gives false, and no cover gives false.
			bool result = false;

			// BlockerDescription deconstructs into four values, and only the position and the
			// blocker are used.
			foreach (var (blockerPos, blocker, _, _) in pendingBlockers)
			{
				bool containsOdd = EnumerateMechanicCells(blockerPos, blocker).Any((Cell blockedCell) => blockedCell.Coordinate == position);
				if (containsOdd)
				{
					// The first non-wrapper cover ends the scan with false, whatever the other
					// blockers are.
					if (!blocker.IsWrapper)
						return false;
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Read-only view of the chips dictionary, keyed by position.
		/// </summary>
		public IReadOnlyDictionary<IntVector2, IChip> Chips => chips;
		private readonly Dictionary<IntVector2, IChip> chips = new Dictionary<IntVector2, IChip>();
		/// <summary>
		/// Keyed by mechanic instance. TryFindChip uses it to decide whether a found mechanic is a
		/// chip.
		/// </summary>
		protected readonly Dictionary<IMechanic, ChipDescription> chipDescriptions = new Dictionary<IMechanic, ChipDescription>();
		/// <summary>
		/// CreateChipsInCells fills this queue, and SetupPendingMechanics empties it.
		/// </summary>
		private readonly List<ChipDescription> pendingChips = new List<ChipDescription>();
		protected virtual void CreateChips() => CreateChipsInCells(EnumerateCells());
		/// <summary>
		/// Chips are only queued here. None is installed until SetupPendingMechanics runs.
		/// </summary>
		protected void CreateChipsInCells(IEnumerable<Cell> cells)
		{
			foreach (var cell in cells)
			{
				if (TryCreateChips(cell.Coordinate, cell.Extras, out List<ChipDescription> descriptions))
				{
					pendingChips.AddRange(descriptions);
				}
			}
		}

		public bool TryFindChip(IntVector2 cellPosition, out IntVector2 chipPosition, out IChip chip)
		{
			// Works like TryFindBlocker but requires a chip description, so a blocker found at the
			// cell gives false with chip null.
			if (TryFindMechanic(cellPosition, out chipPosition, out var mechanic) && chipDescriptions.TryGetValue(mechanic, out var chipDescription))
			{
				chip = chipDescription.Chip;
				return true;
			}
			chip = null;
			return false;
		}
	}
}
