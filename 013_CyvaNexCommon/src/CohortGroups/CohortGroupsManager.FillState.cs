/*
 * Rebuilds each group's subscriptions only when GetItem reports a different active cohort, so
 * repeated fills with no change leave everything in place.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.CohortGroups
{
    public partial class CohortGroupsManager
    {
        /// <summary>
        /// A group whose active cohort differs from the one its subscriptions were made for drops
        /// them, subscribes the switching conditions of the active cohort's transitions, and is
        /// reported through GroupChanged.
        /// </summary>
        private void FillState(bool animated)
        {
            foreach (var holder in cohortGroupHolderByIdMap.Values)
            {
                var activeCohort = GetItem(holder.GroupType, correctionAllowed: false).ActiveCohort;
                // Both sides being null also counts as a match, so a group that still has no
                // active cohort is skipped.
                if (holder.SubscribedForCohortId == activeCohort?.CohortId)
                {
                    continue;
                }

                holder.SubscriptionsFillStateHelper.Stop();
                foreach (var item in holder.Subscriptions)
                {
                    item.Subscription.Value?.Unsubscribe();
                }
                holder.Subscriptions.Clear();
                // This is recorded even when null, so a group that lost its cohort is rebuilt
                // once, not on every fill.
                holder.SubscribedForCohortId = activeCohort?.CohortId;

                if (activeCohort != null)
                {
                    foreach (var transition in activeCohort.CohortTransitions)
                    {
                        // Each transition gets its own holder, so Subscribe can write through out
                        // into an object kept in the list beside the target cohort id.
                        var subscription = new ValueHolderClass<IConditionsSubscription>();
                        transition.SwitchingConditions.Subscribe(out subscription.Value, holder.SubscriptionsFillStateHelper.ModelChangedForSubscription);
                        holder.Subscriptions.Add((subscription, transition.TargetCohortId));
                    }
                    holder.SubscriptionsFillStateHelper.Start();
                }

                GroupChanged.Notify(holder.GroupType.GroupId);
            }
        }
    }
}
