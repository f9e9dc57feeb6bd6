/*
 * Reports whether the game is under maintenance, with a Changed subscription.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.MaintainInfo
{
	public interface IMaintainFlagProvider
	{
		bool IsUnderMaintenance { get; }
		SubscriptionHelper Changed { get; }
	}
}
