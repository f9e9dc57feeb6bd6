namespace Match3.Game
{
	/// <summary>
	/// An amount of the game's resources, serialized by Yuzu as a key building's cost or an
	/// offer's article and price.
	/// </summary>
	public class Resources
	{
	}
}
