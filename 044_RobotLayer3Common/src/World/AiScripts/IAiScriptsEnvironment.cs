/*
 * Source of the current environment id, plus a subscription for its changes.
 */
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.World.AiScripts
{
	public interface IAiScriptsEnvironment
	{
		SubscriptionHelper EnvironmentIdChanged { get; }

		int GetEnvironmentId();
	}
}
