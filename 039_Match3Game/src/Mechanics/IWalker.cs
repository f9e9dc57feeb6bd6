/*
 * Blocker moving by direction with a state and charge; it builds directional damage, dies toward a
 * direction, and raises moving, moved and damage-count events.
 */
using System;

namespace Match3.Game.Mechanics
{
	public interface IWalker : IBlocker
	{
		event WalkerMovingHandler Moving;
		event WalkerMovedHandler Moved;
		event Func<IWalker, int> RequestCurrentPossibleDamageCount;

		WalkerState State { get; }
		int Charge { get; }

		DamageReason CreateDamage(Direction direction);
		void Move(Direction direction);
		void Die(Direction direction);
	}
}
