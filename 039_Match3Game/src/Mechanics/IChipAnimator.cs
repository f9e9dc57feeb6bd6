/*
 * Animates a chip by marker on a board layer, tracks falling and adjusts the fall for an item.
 */
using Lime;

namespace Match3.Game.Mechanics
{
	public interface IChipAnimator
	{
		bool IsFalling { get; }
		float Speed { get; set; }

		void Animate(string markerId, BoardLayer layer);
		void AdjustFallAnimation(Item item);
	}
}
