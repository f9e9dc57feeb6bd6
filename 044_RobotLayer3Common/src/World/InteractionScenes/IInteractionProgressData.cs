/*
 * Tests whether an integer progress value is acceptable for an interaction.
 */
namespace Robot.Layer3.Common.World.InteractionScenes
{
	public interface IInteractionProgressData
	{
		bool IsProgressAcceptable(int progress);
	}
}
