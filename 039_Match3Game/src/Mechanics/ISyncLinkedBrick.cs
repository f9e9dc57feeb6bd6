/*
 * Blocker that is also a linked mechanic and reports whether it has been collected.
 */
using Match3.Game.Common;

namespace Match3.Game.Mechanics
{
	public interface ISyncLinkedBrick : IBlocker, ILinkedMechanic
	{
		bool IsCollected { get; }
	}
}
