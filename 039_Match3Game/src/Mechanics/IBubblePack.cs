namespace Match3.Game.Mechanics
{
	/// <summary>
	/// A pack of bubbles spread over several cells.
	/// </summary>
	public interface IBubblePack : IBlocker
	{
	}
}
