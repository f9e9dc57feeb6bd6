namespace Match3.Game.Mechanics
{
	/// <summary>
	/// A pack of pads spread over several cells.
	/// </summary>
	public interface IPadPack : IBlocker
	{
	}
}
