/*
 * Passes while the WinStreakEventManager's current item is in the Available state. The item's
 * AvailabilityTime is reported as the remaining time. On start the subscription attaches onChanged
 * to the manager's Changed event through the holder, and on stop it unsubscribes that same holder
 * subscription.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineMenuPath("Win Streak Event/")]
	[TangerineTooltip("Условие проходит, когда событие доступно\n" +
		"The condition passes when the event is available")]
	public class ConditionWinStreakEventAvailable : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, holder =>
				{
					WinStreakEventManager.Instance.Changed.Subscribe(
						ref holder.Subscription, null, onChanged);
				},

				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;

					WinStreakEventManager.Item item = WinStreakEventManager.Instance.GetItem();
					// The time is passed out whatever the state, so it can be non-null even when
					// the condition fails. It can also be null.
					time = item.AvailabilityTime;
					return item.State == WinStreakEventManager.WinStreakState.Available;
				}, holder => { holder.Subscription.Unsubscribe(); }).Start();
		}
	}
}
