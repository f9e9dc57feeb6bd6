/*
 * Lists cell blockers with fixed numbers. The desert and chain blockers are negative, None is
 * zero, and leveled groups such as IceCube1–3, Galantine1–5 with egg forms, and Waffle run on from
 * 4. Reserved sits at 1000. Because the values are explicit, new members do not shift the existing
 * numbers.
 */
using System;

namespace Match3.Game
{
	public enum CellBlocker
	{
		DeepDesert = -3,
		Desert = -2,
		Chain = -1,
		None = 0,
		Obstacle = 1,
		/// <summary>
		/// Passing true to Obsolete makes any use of this member a compile error, while its number
		/// stays taken.
		/// </summary>
		[Obsolete("Enum 'CellBlocker' is legacy. Use 'Reserved' for new mechanics.", true)]
		Obstacle2 = 2,
		[Obsolete("Enum 'CellBlocker' is legacy. Use 'Reserved' for new mechanics.", true)]
		Obstacle3 = 3,
		IceCube1 = 4,
		IceCube2 = 5,
		IceCube3 = 6,
		Galantine1 = 7,
		Galantine2 = 8,
		Galantine3 = 9,
		Galantine1Egg = 10,
		Galantine2Egg = 11,
		Galantine3Egg = 12,
		[Obsolete("Enum 'CellBlocker' is legacy. Use 'Reserved' for new mechanics.", true)]
		DoubleChain = 13,
		WaffleEmpty = 14,
		Waffle1 = 15,
		Waffle2 = 16,
		Waffle3 = 17,
		Lock = 18,
		[Obsolete("Enum 'CellBlocker' is legacy. Use 'Reserved' for new mechanics.", true)]
		Walker = 19,
		Galantine4 = 20,
		Galantine5 = 21,
		Galantine4Egg = 22,
		Galantine5Egg = 23,

		Reserved = 1000,
	}
}
