/*
 * A condition that passes when the cohort currently active in the configured group has the
 * configured id. Subscribe builds a DelegatableNaiveConditionSubscription from three delegates:
 * one that listens to CohortGroupsManager.GroupChanged for GroupId, one that evaluates the check,
 * and one that drops the listener. Every change in that group invokes onChanged so the caller can
 * ask for the result again.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CohortGroups
{
	/// <summary>
	/// Условие проходит, если в заданной группе активна задана когорта.
	/// The condition is passed if a cohort is active in the given group.
	/// </summary>
	[TangerineMenuPath("Cohorts/")]
	[TangerineTooltip(@"Условие проходит, если в заданной группе активна задана когорта
The condition is passed if a cohort is active in the given group")]
	public class ConditionCohortActive : AvailabilityConditionBase
	{
		private string groupId;
		private string cohortId;
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"В этой группе определяется активная когорта
An active cohort is defined in this group")]
		public string GroupId
		{
			get => groupId;
			[Obsolete("Yuzu Only")] set => groupId = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(@"Когорта с этим id должна быть активной
The cohort with this id must be active")]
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
					// Listens only for changes to this GroupId; the handle goes into
					// holder.Subscription, which the last delegate unsubscribes.
					CohortGroupsManager.Instance.GroupChanged.Subscribe(
						ref holder.Subscription,
						GroupId,
						_ => onChanged?.Invoke());
				}, 
				(out TimeSpan? time, out int? increment) =>
				{
					// No time or increment progress is reported; the result is a plain yes or no.
					increment = null;
					time = null;
					// The chain yields null when the group is unknown or has no active cohort, and
					// the empty check then fails the condition, so an empty CohortId never passes.
					// Example: active cohort "B" with CohortId "B" passes; "A" or none fails.
					var activeCohortId = CohortGroupsManager.Instance.GetItem(GroupId)?.ActiveCohort?.CohortId;
					return !string.IsNullOrEmpty(activeCohortId) && activeCohortId == CohortId;
				},
				holder => holder.Subscription.Unsubscribe()
			);
			nestedSubscriptionHolderType.Start();
		}
	}
}
