/*
 * Passes while the global cascade event item is in the Available or Finished state, and reports
 * its remaining availability time.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineMenuPath("CascadeEvent/")]
	[TangerineTooltip("Условие проходит, если Каскадный ивент доступен.\n\nThe condition passes when the event is available.")]
	public class ConditionIsCascadeEventAvailable : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, delegate(NestedSubscriptionHolder holder)
			{
				CascadeEventManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				CascadeEventManager.Item item = CascadeEventManager.Instance?.GetItem(true, null);
				// With no manager or no item, leftTime is null and both state comparisons are
				// false, so the condition fails. The Changed hook is made only if the manager
				// exists when the subscribe delegate runs.
				leftTime = item?.AvailabilityLeftTime;
				return item?.EventState == CascadeEventManager.CascadeEventState.Available || item?.EventState == CascadeEventManager.CascadeEventState.Finished;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
