namespace Match3.Game
{
	/// <summary>
	/// The public face of the level's director, which adapts the level to the player.
	/// </summary>
	public interface IDirector
	{
	}
}
