/*
 * Setup is an empty static method, so calling it has no effect.
 */
namespace Match3.Game.Common
{
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
		}
	}
}
