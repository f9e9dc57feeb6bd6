/*
 * Names the booster kinds: lightning, bomb, three line variants and kite.
 */
namespace Match3.Game
{
	public enum BoosterType
	{
		Lightning,
		Bomb,
		HorizontalLine,
		VerticalLine,
		RandomLine,
		Kite,
	}
}
