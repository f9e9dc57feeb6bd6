/*
 * Maps each booster type to the board item kind it places. RandomLine flips a coin on every call
 * to pick a vertical or horizontal line bomb, and any type not listed gives ItemKind.None.
 */
using Lime;

namespace Match3.Game
{
	public static class BoosterTypeExtensions
	{
		public static ItemKind GenerateItemKind(this BoosterType boosterType)
		{
			switch (boosterType) {
				case BoosterType.Bomb:
					return ItemKind.AreaBomb;
				case BoosterType.Lightning:
					return ItemKind.ItemFlashBombKind;
				case BoosterType.HorizontalLine:
					return ItemKind.HorizontalBomb;
				case BoosterType.VerticalLine:
					return ItemKind.VerticalBomb;
				case BoosterType.RandomLine:
					return Mathf.RandomBool() ? ItemKind.VerticalBomb : ItemKind.HorizontalBomb;
				case BoosterType.Kite:
					return ItemKind.Kite;
				default:
					return ItemKind.None;
			}
		}
	}
}
