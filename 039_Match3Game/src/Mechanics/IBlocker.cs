/*
 * Blocker mechanic that can also be targeted and takes hits with a damage reason.
 */
using Lime;

namespace Match3.Game.Mechanics
{
	public interface IBlocker : IMechanic, IBlockerTarget
	{
		void Hit(DamageReason damage);
	}
}
