/*
 * Turns a cell's extra data into chip descriptions and registers chips with the board. If a chip's
 * mechanic cannot be set up, its registration is undone. The file also holds board state flags and
 * loads the hidden-object frame on first request, caching it.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class Board : LogicBoard, IContextSeeker, ILinkerResolver, ILayeredRenderer, ISpawnResolver
	{
		/// <summary>
		/// Each supported extra type is checked on its own, so one cell can yield several chips.
		/// descriptions stays null until the first chip is created, and empty extras return false
		/// at once.
		/// </summary>
		protected bool TryCreateChips(IntVector2 position, List<ICellExtraData> extras,
									  out List<ChipDescription> descriptions)
		{
			descriptions = null;
			if (extras.Count == 0)
			{
				return false;
			}
			if (CellExtraFactory.TryGet<TrashExtra>(extras, out var trashExtra) &&
			   MechanicFactory.TryCreate(mechanicsContainer, trashExtra, out IChip trash))
			{
				// Trash level maps onto consecutive ItemKind values starting at ItemTrash1Kind: level
				// 1 gives ItemTrash1Kind, level 3 gives the kind two places after it.
				var itemKind = (ItemKind)((int)ItemKind.ItemTrash1Kind + trashExtra.Level - 1);
				Toolbox.CreateListAndAdd(ref descriptions, new ChipDescription(position, trash, itemKind, trashExtra));
			}

			// Hard trash variants use ItemKind.Reserved rather than a kind derived from a level.
			if (CellExtraFactory.TryGet<HardTrashExtra>(extras, out var hardTrashExtra) &&
			   MechanicFactory.TryCreate(mechanicsContainer, hardTrashExtra, out IChip hardTrash))
			{
				Toolbox.CreateListAndAdd(ref descriptions, new ChipDescription(position, hardTrash, ItemKind.Reserved, hardTrashExtra));
			}

			if (CellExtraFactory.TryGet<MovingHardTrashExtra>(extras, out var movingHardTrashExtra) &&
			   MechanicFactory.TryCreate(mechanicsContainer, movingHardTrashExtra,
										 out IMovingHardTrash movingHardTrash))
			{
				// The board's handlers are attached here, so the board is notified when this chip
				// starts and finishes moving.
				movingHardTrash.Moving += OnHardTrashMoving;
				movingHardTrash.Moved += OnHardTrashMoved;
				Toolbox.CreateListAndAdd(ref descriptions, new ChipDescription(position, movingHardTrash, ItemKind.Reserved,
																  movingHardTrashExtra));
			}

			if (CellExtraFactory.TryGet<TrashInnateLevelOneExtra>(extras, out var trashInnateLevelOneExtra) &&
			   MechanicFactory.TryCreate(mechanicsContainer, trashInnateLevelOneExtra,
										 out IChip trashInnateLevelOne))
			{
				Toolbox.CreateListAndAdd(ref descriptions, new ChipDescription(position, trashInnateLevelOne, ItemKind.Reserved,
																  trashInnateLevelOneExtra));
			}

			if (CellExtraFactory.TryGet<TrashInnateLevelTwoExtra>(extras, out var trashInnateLevelTwoExtra) &&
			   MechanicFactory.TryCreate(mechanicsContainer, trashInnateLevelTwoExtra,
										 out IChip trashInnateLevelTwo))
			{
				Toolbox.CreateListAndAdd(ref descriptions, new ChipDescription(position, trashInnateLevelTwo, ItemKind.Reserved,
																  trashInnateLevelTwoExtra));
			}

			// If no chip was created, descriptions is null and the lifted comparison yields false.
			return descriptions?.Count > 0;
		}

		protected bool TrySetupChip(IntVector2 position, IChip chip, ItemKind legacyKind, ICellExtraData extraData)
		{
			return TrySetupChip(new ChipDescription(position, chip, legacyKind, extraData));
		}

		protected bool TrySetupChip(ChipDescription description)
		{
			// TryAdd is false when the chip is already registered; that earlier entry is then kept
			// even if setup fails below.
			bool isChipAdded = chipDescriptions.TryAdd(description.Chip, description);

			if (TrySetupMechanic(description.Position, description.Chip))
			{
				return true;
			}

			// if an action did not take place,
			// it should be ensured that the chip
			// was not added to the board
			if (isChipAdded)
			{
				chipDescriptions.Remove(description.Chip);
			}

			return false;
		}

		public bool IsStartTransitionAnimation { get; set; }

		public virtual bool IsForEditor => false;

		public Frame Frame => frame;

		/// <summary>
		/// Returns 1 whatever context is passed.
		/// </summary>
		public static int VersionFromContext(object context) => 1;
		public static IEnumerable<(string, Node)> GetScenesForCaching()
		{
			return new (string, Node)[] { (BoardScenePath, new Frame()) };
		}

		public bool IsPaused { get; set; }

		/// <summary>
		/// A value of 1 is the default speed.
		/// </summary>
		public float Speed { get; set; } = 1f;

		public bool IsExitRequired { get; set; }

		public ITexture HiddenObjectIconTexture { get; set; }


		/// <summary>
		/// A failed load sets isHiddenObjectFrameMissed, so later calls return null without trying
		/// to load again.
		/// </summary>
		public Frame GetHiddenObjectFrame()
		{
			if (hiddenObjectFrame == null && !isHiddenObjectFrameMissed)
			{
				try
				{
					hiddenObjectFrame = Node.Load<Frame>(
						Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/HiddenObject"));
				}
				catch
				{
					isHiddenObjectFrameMissed = true;
				}
			}

			return hiddenObjectFrame;
		}
	}
}
