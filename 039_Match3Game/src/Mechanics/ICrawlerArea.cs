namespace Match3.Game.Mechanics
{
	/// <summary>
	/// The area that a crawler moves in.
	/// </summary>
	public interface ICrawlerArea : IBlocker
	{
	}
}
