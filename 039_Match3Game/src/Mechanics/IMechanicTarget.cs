namespace Match3.Game.Mechanics
{
	/// <summary>
	/// A stub for a future mechanic-mechanic relationship.
	/// </summary>
	public interface IMechanicTarget
	{
		/// <summary>
		/// A stub; both values are read only.
		/// </summary>
		int Level { get; }
		int TargetsLeft { get; }
	}
}
