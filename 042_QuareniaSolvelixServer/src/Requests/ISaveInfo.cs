namespace Quarenia.Solvelix.Server.Requests
{
	/// <summary>
	/// A save sent by SaveGameAction; its id becomes part of the request's universal id.
	/// </summary>
	public interface ISaveInfo
	{
		string SaveId { get; }
	}
}
