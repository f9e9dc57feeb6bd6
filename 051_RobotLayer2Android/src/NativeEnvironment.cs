using Robot.Layer2.Common.Native;

namespace Robot.Layer2.Android
{
	public class NativeEnvironment : INativeEnvironment
	{
		/// <summary>
		/// Left empty: this layer needs no Android-specific setup.
		/// </summary>
		void INativeEnvironment.OnInitializing()
		{
		}
	}
}
