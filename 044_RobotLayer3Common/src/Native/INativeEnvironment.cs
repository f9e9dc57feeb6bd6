/*
 * Environment callbacks for showing the match-3 editor and for initialization.
 */
namespace Robot.Layer3.Common.Native
{
	public interface INativeEnvironment
	{
		void ShowMatch3Editor();

		void OnInitializing();
	}
}
