namespace Robot.Layer2.Common
{
	/// <summary>
	/// Environment setup of this layer, called with the other layers' setups; it has nothing to
	/// set up yet.
	/// </summary>
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
		}
	}
}
