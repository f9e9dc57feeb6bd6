namespace Cyvinix.Core1.Common.Utils;

public static class LimeReferenceHelper
{
	/// <summary>
	/// The relative path a reference starts with before one is set: empty, so nothing is found
	/// until a path is given.
	/// </summary>
	public const string TargetReferenceNodeRelativeTextName = "";
}
