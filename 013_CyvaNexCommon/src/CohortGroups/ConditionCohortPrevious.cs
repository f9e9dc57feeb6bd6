/*
 * A condition that passes when the cohort previously active in the configured group has the
 * configured id. Subscribe wires it the same way as the active-cohort check: it listens to
 * GroupChanged for GroupId, calls onChanged on each change, and compares ids on evaluation. It
 * differs only in reading PreviousCohort instead of ActiveCohort.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using System;

namespace CyvaNex.Common.CohortGroups
{
	[TangerineMenuPath("Cohorts/")]
	[TangerineTooltip(
@"Условие проходит, если в заданной группе предыдущая активная когорта совпадает с заданной
The condition is satisfied if the previous active cohort in the given group coincides with the given one")]
	public class ConditionCohortPrevious : AvailabilityConditionBase
	{
		private string groupId;
		private string cohortId;
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"В этой группе определяется предыдущая активная когорта
An previous active cohort is defined in this group")]
		public string GroupId
		{
			get => groupId;
			[Obsolete("Yuzu Only")] set => groupId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"Id предыдущей активной когорты
Id of the previous active cohort")]
		public string CohortId
		{
			get => cohortId;
			[Obsolete("Yuzu Only")] set => cohortId = value;
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			var nestedSubscriptionHolderType = new DelegatableNaiveConditionSubscription(
				out subscription,
				holder =>
				{
					CohortGroupsManager.Instance.GroupChanged.Subscribe(
						ref holder.Subscription,
						GroupId,
						_ => onChanged?.Invoke());
				},
				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					// The variable holds the previous cohort's id. Null comes back when the group
					// is unknown or has no previous cohort, and the empty check then fails.
					// Example: previous "A" with CohortId "A" passes.
					var activeCohortId = CohortGroupsManager.Instance.GetItem(GroupId)?.PreviousCohort?.CohortId;
					return !string.IsNullOrEmpty(activeCohortId) && activeCohortId == CohortId;
				},
				holder => holder.Subscription.Unsubscribe()
				);
			// The out subscription is already assigned by the constructor; Start begins listening.
			nestedSubscriptionHolderType.Start();
		}
	}
}
