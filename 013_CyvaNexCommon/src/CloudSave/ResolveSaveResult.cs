/*
 * Outcome of resolving a save conflict: the local save or the server one.
 */
namespace CyvaNex.Common.CloudSave
{
	public enum ResolveSaveResult
	{
		Local,
		Server,
	}
}
