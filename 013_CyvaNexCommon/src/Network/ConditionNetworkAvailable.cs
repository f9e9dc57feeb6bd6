/*
 * A condition that holds only when NetworkManager exists and its State is Available. Both
 * Undefined and Unavailable count as false. Subscribe hooks onChanged to the manager's Changed
 * helper and checks the state. On release it unsubscribes, in the same three-delegate form as the
 * maintenance condition.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.Network
{
	[TangerineMenuPath("Network/")]
	[TangerineTooltip("Условие верно, когда на устройстве есть активное интернет соединение\n\n" +
		"The condition is true when the device has an active Internet connection")]
	public class ConditionNetworkAvailable : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, holder =>
				{
					NetworkManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				}, (out TimeSpan? time, out int? increment) =>
				{
					// The check has no timing or count part, so both outputs are null.
					increment = null;
					time = null;

					return NetworkManager.Instance != null && 
						NetworkManager.Instance.State == NetworkManager.NetworkState.Available;
				}, holder =>
				{
					holder.Subscription?.Unsubscribe();
				}).Start();
		}
	}
}
