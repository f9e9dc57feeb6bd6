/*
 * Power-up kinds with fixed, non-consecutive values; None is -1.
 */
namespace Match3.Game
{
	public enum PowerUpType
	{
		None = -1,
		Shovel = 0,
		Earthquake = 3,
		Wind = 4,
		Waterfall = 6,
		Stripes = 9,
		Shuffle = 13,
		CrossHammer = 14
	}
}
