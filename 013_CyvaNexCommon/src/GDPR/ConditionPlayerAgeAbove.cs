/*
 * An availability condition that holds when the player age stored by GdprManager is strictly
 * greater than the configured Age. It re-evaluates on each Changed notification of the manager.
 */
using System;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.GDPR
{
	[TangerineMenuPath("GDPR/"), TangerineTooltip("Нужен для проверки возраста игрока.\n\nUsed to check the age of the player.")]
	public class ConditionPlayerAgeAbove : AvailabilityConditionBase
	{
		[YuzuMember, TangerineStaticProperty]
		public int Age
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
					increment = null;
					time = null;
					var age = GdprManager.Instance?.PlayerAge;
					var requiredAge = Age;
					// Strict comparison: with Age 13, a stored age of 14 passes and 13 fails.
					// After Clear the stored age is 0, which fails any Age of 0 or more. A null
					// age from a missing manager is always false.
					return age > requiredAge;
				},
				holder => holder.Subscription?.Unsubscribe()).Start();
		}
	}
}
