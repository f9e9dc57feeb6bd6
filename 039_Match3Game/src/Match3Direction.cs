/*
 * Uses the same scheme for directions: Left (1) becomes flag 1, Up becomes 2, Right becomes 4 and
 * Down (4) becomes 8.
 */
using System;

namespace Match3.Game
{
	public enum Direction
	{
		Undefined = 0,
		Left,
		Up,
		Right,
		Down
	}

	[Flags]
	public enum Directions
	{
		None = 0,
		Left = 1 << ((int)Direction.Left - 1),
		Up = 1 << ((int)Direction.Up - 1),
		Right = 1 << ((int)Direction.Right - 1),
		Down = 1 << ((int)Direction.Down - 1)
	}
}
