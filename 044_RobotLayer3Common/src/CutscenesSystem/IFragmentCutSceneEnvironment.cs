/*
 * Host services for a fragment cutscene: the camera, and the list of active character ids.
 */
using Cyvinix.Core1.Common.Camera;
using System.Collections.Generic;

namespace Robot.Layer3.Common.CutscenesSystem
{
	public interface IFragmentCutSceneEnvironment
	{
		Camera GetCamera();

		void SetActiveCharacters(List<string> activeCharacters);
	}
}
