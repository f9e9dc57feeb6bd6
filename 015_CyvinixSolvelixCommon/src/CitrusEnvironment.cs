/*
 * Setup forwards to a private SetupPartial whose body is empty, so calling it does nothing.
 */
namespace Cyvinix.Solvelix.Common
{
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
			SetupPartial();
		}

		private static void SetupPartial()
		{
		}
	}
}
