/*
 * Names why a level's limits ran out, with Unknown as the zero value.
 */
namespace Match3.Game
{
	public enum EndOfLimitsReason
	{
		Unknown,
		Moves,
		Time,
		Bomb,
	}
}
