/*
 * Bit flags for why a level ended; the win bit and lose reasons can be combined.
 */
using System;

namespace Match3.Game
{
	[Flags]
	public enum Match3FinishReasonFlags
	{
		None        = 0,      
		Win                         = 1 << 0,
		Lose_TimeBomb               = 1 << 1,
		Lose_OutOfMoves             = 1 << 2,
		Lose_TilesFail              = 1 << 3,
		Lose_SouvenirGoalFail       = 1 << 4,
		Lose_ScoreGoalFail          = 1 << 5,
		Lose_ResourceGoalFail       = 1 << 6,
		Lose_OutOfTime              = 1 << 7,
		Lose_ButterFail             = 1 << 8,
		/// <summary>
		/// Bit 11, value 2048; bits 9 and 10 have no name.
		/// </summary>
		Abort                       = 1 << 11,
	}
}
