/*
 * Item kinds: bombs, kite and special items below zero, marbles numbered 1 to 16, and random
 * entries on both sides of zero.
 */
namespace Match3.Game
{
	public enum ItemKind 
	{
		Reserved = -1000,
		None = -16,
		HorizontalBomb = -15,
		VerticalBomb = -14,
		AreaBomb = -13,
		Kite = -12,
		ItemCornerstoneKind = -11,
		ItemFlashBombKind = -10,
		ItemBlockerBombKind = -9,
		ItemTrash1Kind = -8,
		ItemTrash2Kind = -7,
		ItemTrash3Kind = -6,
		ItemTrash4Kind = -5,
		Reserved1 = -4,
		Reserved2 = -3,
		Reserved3 = -2,
		ItemRandom1 = -1,
		/// <summary>
		/// A default ItemKind value is 0, which is ItemRandom2, not None.
		/// </summary>
		ItemRandom2 = 0,
		ItemMarble1 = 1,
		ItemMarble2 = 2,
		ItemMarble3 = 3,
		ItemMarble4 = 4,
		ItemMarble5 = 5,
		ItemMarble6 = 6,
		ItemMarble7 = 7,
		ItemMarble8 = 8,
		ItemMarble9 = 9,
		ItemMarble10 = 10,
		ItemMarble11 = 11,
		ItemMarble12 = 12,
		ItemMarble13 = 13,
		ItemMarble14 = 14,
		ItemMarble15 = 15,
		ItemMarble16 = 16,
		ItemRandom = 17,
		ItemRandom3 = 18,
		ItemRandom4 = 19,
		ItemRandom5 = 20,
		ItemRandom6 = 21,
	}
}
