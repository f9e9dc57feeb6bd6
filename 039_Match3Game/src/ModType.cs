/*
 * Level modifier kind; None is zero and the default.
 */
namespace Match3.Game
{
	public enum ModType
	{
		None,
		MysteryBag
	}
}
