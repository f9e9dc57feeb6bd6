/*
 * Blocker linked right and down, with pull and release calls for each link.
 */
using Lime;

namespace Match3.Game.Mechanics
{
	public interface ILinkedBrick : IBlocker
	{
		bool HasLinkRight { get; }
		bool HasLinkDown { get; }
		void PullLinkRight();
		void ReleaseLinkRight();
		void PullLinkDown();
		void ReleaseLinkDown();
	}
}
