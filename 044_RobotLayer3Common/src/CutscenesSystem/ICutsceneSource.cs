/*
 * Cutscene identified by path, notified of appearance, start, finish and disappearance with a
 * finished flag.
 */
namespace Robot.Layer3.Common.CutscenesSystem
{
	public interface ICutSceneSource
	{
		string Path { get; }

		void OnAppeared();
		void OnStarted();
		void OnFinished();
		void OnDisappeared(bool finished);
	}
}
