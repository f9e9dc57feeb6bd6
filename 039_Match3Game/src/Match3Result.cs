/*
 * Final level result, with cheat variants kept apart from normal win and lose.
 */
namespace Match3.Game
{
	public enum Match3Result
	{
		Win,
		Lose,
		WinCheat,
		LoseCheat
	}
}
