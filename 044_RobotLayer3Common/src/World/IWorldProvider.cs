/*
 * Exposes the current world path and a subscription for its changes.
 */
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.World
{
	public interface IWorldProvider
	{
		SubscriptionHelper WoldPathChanged { get; }

		string GetWorldPath();
	}
}
