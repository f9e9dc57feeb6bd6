namespace Cyvinix.Core2.Common.RewardSystem
{
	/// <summary>
	/// Names a kind of reward consumer; consumers are grouped by the type of their id.
	/// </summary>
	public interface IRewardConsumerId
	{
	}
}
