/*
 * Names four kinds of storage directory for keeping data.
 */
namespace Match3.Game
{
	public enum DataDirectoryType
	{
		Documents, Library, Cache, Temporary
	}
}
