/*
 * Starts the swap of two cells' items. Both items leave their cells, are placed at the ends of the
 * swap container and are stashed, and their visuals are captured. A local conclude step then sets
 * both cells' swap state, gives back the items that need it and disposes the container.
 */
using System;
using Lime;

namespace Match3.Game
{
	public partial class PlayBoard
	{
		void AnimatePlaceSwap(Widget swapContainer, Cell firstCell, Cell secondCell)
		{
			// For example, in a horizontal swap with the first cell at x 2 and the second at x 3,
			// true == true gives a forward swap; with the first cell at x 3, the result is false
			// and the swap is backward.
			bool swapForward = IsHorizontalSwap(firstCell.Coordinate, secondCell.Coordinate) == (firstCell.X < secondCell.X);

			Item capturedFirstItem = firstCell.Item;
			Vector2 originalFirstItemPosition = firstCell.Item?.Position ?? Vector2.Zero;
			if (firstCell.Item != null) {
				// A forward swap starts the first item at the container's left end and the second
				// item one cell short of the frame's right edge; a backward swap mirrors this.
				firstCell.Item.Position = swapForward ? Vector2.Zero : new Vector2(frame.Width - LogicBoard.fCellSize, 0);
				AccountStash(firstCell.Item);
				firstCell.Item = null;
			}

			Item capturedSecondItem = secondCell.Item;
			Vector2 originalSecondItemPosition = secondCell.Item?.Position ?? Vector2.Zero;
			if (secondCell.Item != null) {
				secondCell.Item.Position = swapForward ? new Vector2(frame.Width - LogicBoard.fCellSize, 0) : Vector2.Zero;
				AccountStash(secondCell.Item);
				secondCell.Item = null;
			}

			bool isTrigger(Item item) => item != null && (item.kind == ItemKind.ItemBonusRocket || item.kind == ItemKind.ItemBonusLight);

			Item coveredItem = null;
			Item triggerItem = null;
			// Keeps the first covered item found. A pair where both the cover and the covered item
			// are rockets or lights is recorded and the scan goes on; any other covered item stops
			// the scan.
			foreach (Item item in Items) {
				if (item != null && item.CoveredBy != null) {
					coveredItem = item;
					if (item.CoveredBy is RockItem) {
						throw new InvalidOperationException("Can't animate RockItem");
					}

					if (isTrigger(item.CoveredBy) && isTrigger(coveredItem)) {
						triggerItem = coveredItem;
					} else {
						break;
					}
				}
			}

			// A trigger covered by a trigger wins; a covered trigger alone is dropped.
			if (triggerItem != null) {
				coveredItem = triggerItem;
			} else if (isTrigger(coveredItem)) {
				coveredItem = null;
			}

			// CaptureItem reports whether the item must be concluded later, and returns its
			// original and concluded visuals.
			bool firstItemConcluded = CaptureItem(capturedFirstItem, originalFirstItemPosition, swapContainer, out Widget originalFirstItemVisual, out Widget concludedFirstItemVisual);
			bool secondItemConcluded = CaptureItem(capturedSecondItem, originalSecondItemPosition, swapContainer, out Widget originalSecondItemVisual, out Widget concludedSecondItemVisual);

			void conclude()
			{
				if (swapForward) {
					firstCell.state = CellState.SwappedForward;
					secondCell.state = CellState.SwappedForward;
				} else {
					firstCell.state = CellState.SwappedBackward;
					secondCell.state = CellState.SwappedBackward;
				}
				if (firstItemConcluded) {
					ConcludeItem(firstCell, capturedFirstItem, originalFirstItemVisual, concludedFirstItemVisual);
				}
				if (secondItemConcluded) {
					ConcludeItem(secondCell, capturedSecondItem, originalSecondItemVisual, concludedSecondItemVisual);
				}
				// When the covered item is the first item, the first original visual is hidden;
				// otherwise the second original visual is hidden.
				if (coveredItem != null) {
					if (capturedFirstItem == coveredItem) {
						originalFirstItemVisual.Visible = false;
					} else {
						originalSecondItemVisual.Visible = false;
					}
				}
				swapContainer.UnlinkAndDispose();
			}
		}
	}
}
