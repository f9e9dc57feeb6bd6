namespace Robot.Layer2.Common.Native
{
	/// <summary>
	/// Platform hooks of this layer, called from shared code on initialization.
	/// </summary>
	public interface INativeEnvironment
	{
		void OnInitializing();
	}
}
