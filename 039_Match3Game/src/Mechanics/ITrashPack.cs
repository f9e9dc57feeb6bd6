namespace Match3.Game.Mechanics
{
	/// <summary>
	/// A pack of trash spread over several cells.
	/// </summary>
	public interface ITrashPack : IBlocker
	{
	}
}
