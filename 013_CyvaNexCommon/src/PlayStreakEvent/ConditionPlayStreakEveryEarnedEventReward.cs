using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using UInt64 = System.UInt64;

namespace CyvaNex.Common.PlayStreakEvent
{
	[TangerineMenuPath("Play Streak Event/")]
	[TangerineTooltip("Нужен для проверки кратности количества сундуков выданного пользователю.\n\nIt is needed to check the multiplicity of the number of chests given to the user.")]
	public class ConditionPlayStreakEveryEarnedEventReward: AvailabilityConditionBase
	{
		/// <summary>
		/// Subscribes for receiving the signal from provided subscription object that the availability state has been changed.
		/// After the first signal from provided subscription object has been noticed, it is expected that you also check the availability state yourself.
		/// </summary>
		/// <param name="subscription"> "subscription" is a subscription object.</param>
		/// <param name="onChanged"> "onChanged" is a pointer on a changed function. </param>
		/// <param name="contextSeeker"> "contextSeeker" is a little piece of context in currently happened event, e.g. pushed notification, deeplink etc.</param>
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// The subscription owns the Changed subscription and releases it through the third
			// delegate when it is stopped.
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => PlayStreakEventManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				(out TimeSpan? time, out int? increment) => {
					// There is no timer and no step count, so availability is only rechecked when
					// PlayStreakEventManager raises Changed.
					increment = null;
					time = null;
					// Tests the reward about to be earned, not the ones already earned: with
					// EarnedRewardsCount 4 and EventRewardNumber 5, (4 + 1) % 5 == 0 is true. A
					// negative number behaves like its absolute value, since C# remainder by -5 is
					// still 0 for multiples of 5. A value of 0 throws DivideByZeroException. The
					// default of 1 makes every reward match.
					return (PlayStreakEventManager.Instance.GetItem(false).EarnedRewardsCount + 1) % EventRewardNumber == 0;
				},
				holder => holder.Subscription.Unsubscribe()
			).Start();
		}
		
		
		/// <summary>
		/// Number in EveryState
		/// If this value is -5, the condition will fulfilled for every 5th award earned.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public int EventRewardNumber { get; [Obsolete("Yuzu Only")] set; } = 1;
	}
}
