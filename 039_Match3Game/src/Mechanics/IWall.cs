namespace Match3.Game.Mechanics
{
	/// <summary>
	/// A hard wall between two cells.
	/// </summary>
	public interface IWall : IIntercellular
	{
	}
}
