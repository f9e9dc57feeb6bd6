/*
 * Passes only when the global cascade event item is in the Finished state, and reports its
 * remaining availability time alongside.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineMenuPath("CascadeEvent/")]
	[TangerineTooltip("Условие проходит, если Каскадный ивент завершен.\n\nThe condition passes when the event is finished.")]
	public class ConditionIsCascadeEventFinished : AvailabilityConditionBase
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
				leftTime = item?.AvailabilityLeftTime;
				// Unlike the availability condition, the Available state alone fails here. A
				// missing manager or item gives a null leftTime and false, and the result is
				// recomputed from Instance on each evaluation.
				return item?.EventState == CascadeEventManager.CascadeEventState.Finished;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
