namespace Match3.Game.Mechanics
{
	/// <summary>
	/// A cell that walkers walk to.
	/// </summary>
	public interface IWalkerTarget : IBlocker
	{
	}
}
