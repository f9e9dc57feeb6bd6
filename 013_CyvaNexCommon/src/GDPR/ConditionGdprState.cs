/*
 * An availability condition that is true while GdprManager's current State equals the
 * GdprManagerState chosen in the editor. It re-evaluates on each notification from the manager's
 * Changed helper. Without an activated manager no subscription is made, and comparing null with
 * the enum gives false.
 */
using System;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.GDPR
{
	[TangerineMenuPath("GDPR/"), TangerineTooltip("Нужен для проверки состояний в Gdpr.\n\nUsed to check states in Gdpr.")]
	public class ConditionGdprState : AvailabilityConditionBase
	{
		[YuzuMember, TangerineStaticProperty]
		public GdprManager.ManagerState GdprManagerState
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => GdprManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				(out TimeSpan? time, out int? increment) => {
					// No timed re-check or counter is reported, so re-evaluation depends only on
					// Changed notifications.
					increment = null;
					time = null;
					var state = GdprManager.Instance?.State;
					var managerState = GdprManagerState;
					return state == managerState;
				},
				holder => holder.Subscription?.Unsubscribe()).Start();
		}
	}
}
