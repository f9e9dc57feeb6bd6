/*
 * Blocker folding from one direction to another along linked pieces; its events return values, and
 * with several subscribers a raise yields only the last handler's result.
 */
using System;
using Lime;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public interface ICoverFold: IBlocker
	{
		event Func<ICoverFold, CellMechanic.CellContentHit, bool> Hit;
		event Func<ICoverFold, int> RequestCurrentPossibleDamageCount;

		Direction From { get; }
		Direction To { get; }
		bool IsLastLink { get; }

		bool Fold(CellMechanic.CellContentHit contentHit);
		bool Tuck();
		void SetHitStrategy(IHitStrategy hitStrategy);
	}
}
