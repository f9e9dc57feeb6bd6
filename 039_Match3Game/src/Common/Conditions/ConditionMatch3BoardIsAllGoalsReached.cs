/*
 * Passes once the Match3HostController in context reports that every board goal is reached. On
 * subscribe it attaches a handler to each goal's Completed event, and each completion calls
 * onChanged so the owner checks again. The check asks the host directly instead of using a stored
 * value. Unsubscribe detaches the handler from the same goal list.
 */
namespace Match3.Game.Common.Conditions
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Common;

	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("True, если все бордголы собраны. Важно! Срабатывает до того, как голы долетят до панельки,\nчто бы сработало только после того, как все долетит, нужно еще добавить ConditionNodeNotIndexed с NodeId = \"FlyingGoal\"\n\n" +
		"True, if all board goals are reached." +
		" Important! Fires before goals reach the panel," +
		" to check only after \neverything in its right place," +
		" you need to add ConditionNodeNotIndexed with NodeId = \"FlyingGoal\"")]
	public class ConditionMatch3BoardIsAllGoalsReached : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			Match3HostController match3Host = contextSeeker?.FindContext<Match3HostController>();

			new DelegatableNaiveConditionSubscription(
				out subscription,
				onSubscribe: delegate (NestedSubscriptionHolder handler)
				{
					// With no host or no goal list, no handler is attached and no change is ever
					// signalled.
					if (match3Host?.Goals != null)
					{
						foreach (BoardGoal goal in match3Host.Goals)
						{
							goal.Completed += OnGoalCompleted;
						}
					}
				},
				onCheck: delegate (out TimeSpan? time, out int? increment)
				{
					increment = null;
					time = null;

					// A missing host gives null here, which is not true, so the condition fails.
					return match3Host?.IsAllGoalsReached() == true;
				},
				onUnsubscribe: delegate(NestedSubscriptionHolder handler)
				{

					// Removal works because each conversion of OnGoalCompleted captures the same
					// state from this call, so the delegates compare equal.
					if (match3Host?.Goals != null)
					{
						foreach (BoardGoal goal in match3Host.Goals)
						{
							goal.Completed -= OnGoalCompleted;
						}
					}
				})
				.Start();

			// Ignores sender and arguments: any goal that completes only asks the owner to run the
			// check again.
			void OnGoalCompleted(object sender, EventArgs e)
			{
				onChanged?.Invoke();
			}
		}
	}
}
