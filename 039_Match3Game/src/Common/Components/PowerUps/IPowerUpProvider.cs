/*
 * Board services a power-up works through: cell bounds and lookup, cell reservation, chip and item
 * access, board and overlay effects, content swaps, projectiles and intercellular search.
 */
using Match3.Game.Mechanics;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Match3.Game.Common.Components.PowerUps
{
	public interface IPowerUpProvider
	{
		bool GetOverlayEffectById(string id, out Widget effect);
		bool TryGetBoardEffectById(string id, out Widget effect);

		/// <summary>
		/// Takes the position by read-only reference, unlike IsValidCell, which takes a copy.
		/// </summary>
		bool IsCellWithinBoard(in IntVector2 position);
		bool IsValidCell(IntVector2 cell);
		Cell GetCell(IntVector2 position);
		Vector2 CellCenter(IntVector2 position);
		bool IsCellReserved(IntVector2 position);
		/// <summary>
		/// FreeCell takes the same kind of lock tag as both reserve calls; the two overloads differ
		/// only in the busyTime argument.
		/// </summary>
		bool TryReserveCell(IntVector2 position, float busyTime, ICellRaceLockTag lockTag);
		bool TryReserveCell(IntVector2 position, ICellRaceLockTag lockTag);
		void FreeCell(IntVector2 position, ICellRaceLockTag lockTag);
		bool TryGetChip(IntVector2 position, out IChip chip);
		Vector2 MechanicCenter(IntVector2 position);
		void LockBoard(bool value);
		void FireBoardEffect(string effectId, float delay = 0.0f, bool force = false);
		/// <summary>
		/// Stashing and dropping the stash form a pair over the same item.
		/// </summary>
		void StashCollectibleItem(Item item);
		void DropStashCollectibleItem(Item item);
		IContextSeeker GetContextSeeker();
		Widget GetItemVisual(Item item);
		void SwapContent(Cell cell1, Cell cell2);
		bool TryGetProjectile(string id, int length, Direction direction, out Projectile projectile);
		void AttachEffectToBoard(Widget visual);
		bool TryFindIntercellularInDirection(IntVector2 position, Direction direction, out IntVector2 intercellularPosition, out IIntercellular intercellular);
	}
}
