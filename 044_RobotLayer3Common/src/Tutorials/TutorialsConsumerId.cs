/*
 * Marker type identifying tutorial widgets to the reward system as consumers.
 */
namespace Robot.Layer3.Common.Tutorials
{
	public partial class TutorialsManager
	{
		public class TutorialsConsumerId : Cyvinix.Core2.Common.RewardSystem.IRewardConsumerId
		{
		}
	}
}
