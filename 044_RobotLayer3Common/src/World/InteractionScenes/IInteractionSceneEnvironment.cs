/*
 * Gives interaction scenes the camera they work with.
 */
using Cyvinix.Core1.Common.Camera;

namespace Robot.Layer3.Common.World.InteractionScenes
{
	public interface IInteractionSceneEnvironment
	{
		Camera GetCamera();
	}
}
