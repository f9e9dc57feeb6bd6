namespace Cyvinix.Core1.Common
{
	/// <summary>
	/// Environment setup of this library, called with the other libraries' setups; like those of
	/// Layer3 and Match3 it has nothing to set up.
	/// </summary>
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
		}
	}
}
