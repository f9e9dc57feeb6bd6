using System;
using Yuzu;
using Lime;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.CohortGroups
{
    [TangerineTooltip("В качестве State выступает идентфикатор когорты, которая активна для заданной группы когорт\nThe State is the identifier of the cohort, which is active for a given group of cohorts")]
    public class CohortGroupStateProvider : IStateProvider
    {
        /// <summary>
        /// Re-reads the group's active cohort whenever the manager signals a change for this group
        /// id.
        /// </summary>
        public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
        {
            new DelegatableNaiveResultSubscription<string>(out subscription,
                holder =>
                {
                    CohortGroupsManager.Instance.GroupChanged
                        .Subscribe(ref holder.Subscription, null, GroupId, _ => onChanged?.Invoke());
                },
                () => CohortGroupsManager.Instance.GetItem(GroupId)?.ActiveCohort?.CohortId is string cohortId && !string.IsNullOrEmpty(cohortId)
                    ? cohortId
                    : "Absent",  holder => { holder.Subscription.Unsubscribe(); }).Start();
        }

        /// <summary>
        ///     Список доступных состояний.
        /// </summary>
        [TangerineStaticProperty]
        [TangerineInspect]
        [TangerineReadOnly]
        public string AvailableStates
        {
            get => "<See config> or 'Absent'";
        }

        private string groupId;

        /// <summary>
        /// Для этой группы будет браться активная когорта,
        /// и идентификатор этой когорты будет считаться как State
        /// For this group, the active cohort will be taken,
        /// and the identifier of this cohort will be considered as State
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Для этой группы будет браться активная когорта,\nи идентификатор этой когорты будет считаться как State\nFor this group, the active cohort will be taken,\nand the identifier of this cohort will be considered as State")]
        public string GroupId
        {
            get => groupId;
            [Obsolete("Yuzu Only")] set => groupId = value;
        }
    }
}
