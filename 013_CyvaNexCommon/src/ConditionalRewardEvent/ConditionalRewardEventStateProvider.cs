/*
 * Exposes one event's state as a string: Unready, Ready, Claimed, or Undefined when the manager
 * returns no item for EventId. The subscription listens to the manager's EventChanged keyed by
 * EventId, re-reads the state on each notification, and unsubscribes on release. It needs the
 * manager to be activated first.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ConditionalRewardEvent;

[TangerineTooltip("Провайдер, отдающий состояние конкретного ивента по EventId.\n\n"
                  + "Provider that returns the state of a specific event by EventId.")]
public class ConditionalRewardEventStateProvider : IStateProvider
{
	public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
	{
		new DelegatableNaiveResultSubscription<string>(out subscription, holder =>
		{
			if (EventId != null)
			{
				ConditionalRewardEventManager.Instance.EventChanged.Subscribe(ref holder.Subscription, null, EventId, eventId => onChanged());
			}
		}, () => ConditionalRewardEventManager.Instance.GetItem(EventId)?.State.ToString() ?? "Undefined", holder => holder.Subscription?.Unsubscribe()).Start();
	}

	[YuzuMember, TangerineStaticProperty, TangerineTooltip("Идентификатор отслеживаемого евента\n\n"
	                                                       + "Tracked event ID")]
	public string EventId { get; [Obsolete("Yuzu Only")] set; }
	
	/// <summary>
	/// Lists the possible values for the editor, with Undefined appended.
	/// </summary>
	[TangerineInspect, TangerineReadOnly, TangerineStaticProperty]
	public string AvailableStates => EnumExtensions.EnumToJoinString<ConditionalRewardEventManager.ItemState>(", ") + ", Undefined";
}
