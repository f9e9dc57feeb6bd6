/*
 * Passes whenever a cascade event runtime session can be found through the given context, whatever
 * that session holds.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineMenuPath("CascadeEvent/")]
	[TangerineTooltip("Условие проходит, если CascadeEvent учавствует в источнике матч3 игры.\n\nThe condition is passed if the CascadeEvent involving in the source of match3 game.")]
	public class ConditionHasCascadeEventAnyProgress : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// The session is looked up once, at subscribe time. With no context seeker or no
			// session, the condition stays false and no change hook is made, so onChanged never
			// fires from it.
			CascadeEventManager.RuntimeSessionItem session = ((contextSeeker != null) ? contextSeeker.FindContext<CascadeEventManager.RuntimeSessionItem>(null) : null);
			new DelegatableNaiveConditionSubscription(out subscription, delegate(NestedSubscriptionHolder holder)
			{
				session?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
			}, delegate(out TimeSpan? leftTime, out int? increment)
			{
				increment = null;
				leftTime = null;
				return session != null;
			}, delegate(NestedSubscriptionHolder holder)
			{
				holder.Subscription?.Unsubscribe();
			}).Start();
		}
	}
}
