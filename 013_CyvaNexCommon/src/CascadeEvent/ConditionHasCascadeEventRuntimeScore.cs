/*
 * Passes when the runtime session found through the context has a Score above zero.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineMenuPath("CascadeEvent/")]
	[TangerineTooltip("Условие проходит, если CascadeEvent имеет заработанные очки в текущей матч3 игре.\n\nThe condition is passed if the CascadeEvent has earned score in the current match3 game.")]
	public class ConditionHasCascadeEventRuntimeScore : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			CascadeEventManager.RuntimeSessionItem runtimeSessionItem = ((contextSeeker != null) ? contextSeeker.FindContext<CascadeEventManager.RuntimeSessionItem>(null) : null);
			new DelegatableNaiveConditionSubscription(out subscription, delegate(NestedSubscriptionHolder holder)
			{
				runtimeSessionItem?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				// A missing seeker or session counts as score 0, so the condition fails; a score
				// of 1 passes, while 0 or any negative value fails. The session is fixed at
				// subscribe time, so a session that appears later is not picked up.
				return (runtimeSessionItem?.Score ?? 0) > 0;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
