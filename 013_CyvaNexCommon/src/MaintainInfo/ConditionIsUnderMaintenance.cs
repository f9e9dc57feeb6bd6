/*
 * A condition that holds while MaintainInfoManager has its maintenance flag raised. Subscribe
 * builds a naive subscription from three delegates and starts it. The first delegate hooks
 * onChanged to the manager's Changed helper, the second reads the flag, and the third
 * unsubscribes. If the manager is not activated, nothing is hooked and the check gives false.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using System;
using Lime;

namespace CyvaNex.Common.MaintainInfo
{
	[TangerineMenuPath("Maintain System/")]
	[TangerineTooltip("Нужен для определения того, что игра на обслуживании и в нее нельзя играть." + 
		"\n\nIt is needed to determine that the game is in service and cannot be played.")]
	public class ConditionIsUnderMaintenance : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, holder =>
				{
					MaintainInfoManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				}, (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;

					// The check has no timing or count component, so time and increment are always
					// null.
					return MaintainInfoManager.Instance != null && MaintainInfoManager.Instance.IsUnderMaintenanceFlagRisen;
				}, holder =>
				{
					holder.Subscription?.Unsubscribe();
				}).Start();
		}
	}
}
