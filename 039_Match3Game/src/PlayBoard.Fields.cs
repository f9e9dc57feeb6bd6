/*
 * Holds the board's longboard-area bounds, its flash-bomb turn counters and a waffle shake effect.
 * The board also serves power-ups as their provider: each explicitly implemented member passes the
 * request to the board's own parts, such as its animation frame, overlay and widget layers,
 * cell-race resolver, stash, lock flag and chip swapping.
 */
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	public partial class PlayBoard : Match3.Game.Common.Components.PowerUps.IPowerUpProvider
	{
		/// <summary>
		/// Drawing bounds of the current longboard area; equal values mark them as stale.
		/// </summary>
		private IntVector2 minValidActiveAreaCellForLongBoard;
		private IntVector2 maxValidActiveAreaCellForLongBoard;
		/// <summary>
		/// Turns made when the flash bombs were last recoloured.
		/// </summary>
		private int prevTurnCount;
		/// <summary>
		/// Every this many turns a flash bomb takes a new colour.
		/// </summary>
		private int colorizePerTurns;
		public bool DoubleKiteBoosterActive;
		private ShakeEffect ShakeEffectForWaffles;

		// The board is what the power-ups act on.
		bool Match3.Game.Common.Components.PowerUps.IPowerUpProvider.GetOverlayEffectById(string id, out Widget effect)
		{
			// The node found by id is cloned, so the template in BoardAnimsFrame stays untouched.
			// The clone goes onto the overlays layer, and the result is false when no node has
			// that id.
			effect = BoardAnimsFrame.TryFindNode(id)?.Clone<Widget>();
			effect?.AddToNode(overlays);
			return effect != null;
		}

		bool Match3.Game.Common.Components.PowerUps.IPowerUpProvider.TryGetBoardEffectById(string id, out Widget effect)
		{
			// This works like the overlay lookup, except that the clone is attached to the widgets
			// layer.
			effect = BoardAnimsFrame.TryFindNode(id)?.Clone<Widget>();
			effect?.AddToNode(widgets);
			return effect != null;
		}

		/// <summary>
		/// Reservation is decided by cellRaceResolver with the caller's lock tag; the second
		/// overload also passes how long the cell stays busy.
		/// </summary>
		bool Match3.Game.Common.Components.PowerUps.IPowerUpProvider.TryReserveCell(IntVector2 position, ICellRaceLockTag lockTag) =>
			cellRaceResolver.TryReserve(position, lockTag);

		bool Match3.Game.Common.Components.PowerUps.IPowerUpProvider.TryReserveCell(IntVector2 position, float busyTime, ICellRaceLockTag lockTag) =>
			cellRaceResolver.TryReserve(position, busyTime, lockTag);

		/// <summary>
		/// The cell is freed under the same lock tag that reserved it.
		/// </summary>
		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.FreeCell(IntVector2 position, ICellRaceLockTag lockTag) =>
			cellRaceResolver.Free(position, lockTag);

		/// <summary>
		/// Only the chip is returned; TryFindChip's other output is discarded.
		/// </summary>
		bool Match3.Game.Common.Components.PowerUps.IPowerUpProvider.TryGetChip(IntVector2 position, out IChip chip) =>
			TryFindChip(position, out _, out chip);

		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.LockBoard(bool value) => Locked = value;

		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.FireBoardEffect(string effectId, float delay, bool force) =>
			FireBoardAnimation(effectId, delay, force);

		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.StashCollectibleItem(Item item) => AccountStash(item);

		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.DropStashCollectibleItem(Item item) => RemoveStash(item);

		IContextSeeker Match3.Game.Common.Components.PowerUps.IPowerUpProvider.GetContextSeeker() => this;

		Widget Match3.Game.Common.Components.PowerUps.IPowerUpProvider.GetItemVisual(Item item) => item.widget;

		/// <summary>
		/// Power-ups reuse the board's own chip swap.
		/// </summary>
		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.SwapContent(Cell cell1, Cell cell2) => SwapChips(cell1, cell2);

		void Match3.Game.Common.Components.PowerUps.IPowerUpProvider.AttachEffectToBoard(Widget visual) => visual.AddToNode(widgets);
	}
}
