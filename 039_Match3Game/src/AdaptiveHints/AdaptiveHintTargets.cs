/*
 * Bit flags for what a hint points at, with one bit per single target and pair kinds built as
 * unions of those bits.
 */
using System;

namespace Match3.Game.AdaptiveHints
{
	[Flags]
	public enum AdaptiveHintTargets
	{
		None			= 0,
		Double			= 1 << 0,
		Match3			= 1 << 1,
		Butter			= 1 << 2,
		MatchAround     = 1 << 3,
		LineBonus		= 1 << 4,
		BombBonus		= 1 << 5,
		KiteBonus		= 1 << 6,
		DiscoBallBonus	= 1 << 7,
		LineAndBomb		= (LineBonus | BombBonus),
		/// <summary>
		/// A same-kind pair is the bonus bit plus Double: 16 | 1 gives 17, so a test for the
		/// LineBonus flag also matches it.
		/// </summary>
		LineAndLine		= (LineBonus | Double),
		KiteAndLine		= (KiteBonus | LineBonus),
		KiteAndBomb		= (KiteBonus | BombBonus),
		KiteAndKite		= (KiteBonus | Double),
		BombAndBomb		= (BombBonus | Double),
		DiscoBallAndLine    = (DiscoBallBonus | LineBonus),
		DiscoBallAndBomb    = (DiscoBallBonus | BombBonus),
		DiscoBallAndKite    = (DiscoBallBonus | KiteBonus),
		DiscoBallAndDiscoBall = (DiscoBallBonus | Double),
	}
}
