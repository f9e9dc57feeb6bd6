/*
 * An availability condition that holds while BubblesManager has at least one fade lock. On start,
 * its subscription registers onChanged for fade changes. Each evaluation returns IsFaded with no
 * remaining time or increment, and stopping unregisters the same delegate.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.World.Bubbles
{
	[TangerineMenuPath("Robot/")]
	[TangerineTooltip("[Art]\nНужен для проверки, есть ли исчезающие баблы в мире."
	                  + "\n\nIt is needed to check if there are disappearing bubbles in the world.")]
	public class ConditionBubblesFaded : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription,
			Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				_ => BubblesManager.Instance.SubscribeOnFadeChanging(onChanged),
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;
					return BubblesManager.Instance.IsFaded();
				},
				_ => BubblesManager.Instance.UnsubscribeOnFadeChanging(onChanged)).Start();
		}
	}
}
