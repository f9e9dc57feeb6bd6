/*
 * Numbers the four diagonals from 1 and builds each flag by shifting 1 left by that number minus
 * one. For example, RightBottom (3) becomes flag 4.
 */
using System;

namespace Match3.Game
{
	public enum Diagonal
	{
		Undefined = 0,
		LeftTop,
		RightTop,
		RightBottom,
		LeftBottom
	}

	[Flags]
	public enum Diagonals
	{
		None = 0,
		LeftTop = 1 << ((int)Diagonal.LeftTop - 1),
		RightTop = 1 << ((int)Diagonal.RightTop - 1),
		RightBottom = 1 << ((int)Diagonal.RightBottom - 1),
		LeftBottom = 1 << ((int)Diagonal.LeftBottom - 1)
	}
}
