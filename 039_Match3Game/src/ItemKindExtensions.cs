/*
 * Classifies ItemKind values for game rules: bonus and line-bonus kinds, marble ranges, and
 * numeric levels for trash and random-group kinds. The range checks rely on the enum's declared
 * order. The level methods map each listed kind explicitly and return 0 for all others, which the
 * matching Is predicates treat as false.
 */
namespace Match3.Game
{
	public static class ItemKindExtensions
	{
		public static bool IsBonus(this ItemKind kind)
		{
			// Bonuses are the two line bombs plus AreaBomb and Kite.
			return kind.IsLineBonus() || kind == ItemKind.AreaBomb || kind == ItemKind.Kite;
		}

		public static bool IsLineBonus(this ItemKind kind)
		{
			return kind == ItemKind.HorizontalBomb || kind == ItemKind.VerticalBomb;
		}

		/// <summary>
		/// Depends on enum order: marbles run from ItemMarble1 to ItemRandom6, with the resource
		/// marbles (up to ItemMarble3) first.
		/// </summary>
		public static bool IsMarble(this ItemKind kind)
		{
			return kind >= ItemKind.ItemMarble1 && kind <= ItemKind.ItemRandom6;
		}

		public static bool IsResourceMarble(this ItemKind kind)
		{
			return kind >= ItemKind.ItemMarble1 && kind <= ItemKind.ItemMarble3;
		}

		public static bool IsNotResourceMarble(this ItemKind kind)
		{
			// Covers the marble kinds after ItemMarble3 up to and including ItemRandom6.
			return kind.IsMarble() && !kind.IsResourceMarble();
		}

		public static bool IsTrash(this ItemKind kind)
		{
			return kind.GetTrashLevel() > 0;
		}

		/// <summary>
		/// Trash kinds map to 1 through 4, and any other kind maps to 0.
		/// </summary>
		public static int GetTrashLevel(this ItemKind kind)
		{
			switch (kind) {
				case ItemKind.ItemTrash1Kind:
					return 1;
				case ItemKind.ItemTrash2Kind:
					return 2;
				case ItemKind.ItemTrash3Kind:
					return 3;
				case ItemKind.ItemTrash4Kind:
					return 4;
				default:
					return 0;
			}
		}

		public static bool IsRandomGroup(this ItemKind kind)
		{
			return kind.GetRandomGroupIdx() > 0;
		}

		/// <summary>
		/// ItemRandom1 through ItemRandom6 map to 1 through 6, and any other kind maps to 0.
		/// </summary>
		public static int GetRandomGroupIdx(this ItemKind kind)
		{
			switch (kind) {
				case ItemKind.ItemRandom1:
					return 1;
				case ItemKind.ItemRandom2:
					return 2;
				case ItemKind.ItemRandom3:
					return 3;
				case ItemKind.ItemRandom4:
					return 4;
				case ItemKind.ItemRandom5:
					return 5;
				case ItemKind.ItemRandom6:
					return 6;
				default:
					return 0;
			}
		}
	}
}
