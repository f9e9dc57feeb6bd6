/*
 * One interaction option for a character: its replica, scene, weight and character id.
 */
using Robot.Layer3.Common.World.SpeechSystem;

namespace Robot.Layer3.Common.World.InteractionScenes
{
	public interface IInteractionData
	{
		ReplicaDescription GetReplicaDescription();

		string GetScene();

		int GetWeight();

		string GetCharacterId();
	}
}
