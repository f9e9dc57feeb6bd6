/*
 * Contract for pending cutscenes: a Changed subscription, pulling the next source, and next or
 * potential paths.
 */
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.CutscenesSystem
{
	public interface ICutSceneEnvironment
	{
		SubscriptionHelper Changed { get; }

		bool HasNextCutSceneSource();
		ICutSceneSource PullNextCutSceneSource();
		bool IsNextCutsceneRequiresImmediateLaunch();

		string GetNextCutscenePath();
		string GetPotentialCutscenePath();
	}
}
