namespace Quarenia.Solvelix.Server.Requests
{
	/// <summary>
	/// Type of a server box, read from "bt" as a number; None marks a box without a type.
	/// </summary>
	public enum ServerBoxType
	{
		None,
	}
}
