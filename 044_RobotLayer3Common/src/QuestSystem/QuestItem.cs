/*
 * An immutable snapshot of one quest: its type, state, and nullable dates for when it became
 * available and when it finished, exposed as a list entity keyed by the type's Id. IsAfterOf tells
 * a list how this quest follows another: as a smooth replacement when it is the next phase, as a
 * simple successor when it is only unlocked, or not at all.
 */
using System;
using Cyvinix.Core1.Common.EntitiesLists;

namespace Robot.Layer3.Common.QuestSystem
{
    public class QuestItem : IListEntity
    {
        public enum QuestState
        {
            Unavailable,
            Available,
            Purchasable,
            Purchasing,
            Purchased,
            Finished,
            FinishWatched,
        }

        /// <summary>
        /// All fields are readonly, so a changed quest state is represented by a new QuestItem.
        /// </summary>
        public readonly QuestType Type;
        public readonly QuestState State;
        public readonly DateTimeOffset? AvailableDate;
        public readonly DateTimeOffset? FinishedDate;

        string IListEntity.EntityId => this.Type.Id;

        /// <summary>
        /// With PhasesCount 3, only index 2 is the last phase.
        /// </summary>
        public bool IsLastPhase => Type.CurrentPhaseIndex == Type.PhasesCount - 1;

        public QuestItem(QuestType type, QuestState state, DateTimeOffset? availableDate, DateTimeOffset? finishedDate)
        {
            this.Type = type;
            this.State = state;
            this.AvailableDate = availableDate;
            this.FinishedDate = finishedDate;
        }

        /// <summary>
        /// A quest unlocks this one when this became available at exactly the instant the other
        /// finished, for example both at 10:00, while one second apart gives false.
        /// </summary>
        public bool IsUnlockedBy(QuestItem quest)
        {
            if (quest.FinishedDate == null)
            {
                return false;
            }

            // After the check above, only a null AvailableDate reaches this branch, and it
            // compares unequal to the known finish date, giving false.
            if (this.AvailableDate == null || quest.FinishedDate == null)
            {
                return this.AvailableDate == quest.FinishedDate;
            }

            return this.AvailableDate.Value == quest.FinishedDate.Value;
        }

        public bool IsNextPhaseOf(QuestItem quest) => this.IsUnlockedBy(quest) && this.Type.IsNextPhaseOf(quest.Type);

        IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
        {
            var anotherQuest = anotherEntity as QuestItem;
            if (anotherQuest == null)
            {
                return IListEntity.AfterType.None;
            }

            // get the latest state of quest
            if (updatePreferred)
            {
                // Uses the manager's current copy of the other quest rather than the possibly
                // stale snapshot passed in.
                anotherQuest = QuestManager.Instance.GetQuest(anotherQuest.Type);
            }

            if (!this.IsUnlockedBy(anotherQuest))
            {
                return IListEntity.AfterType.None;
            }

            if (this.IsNextPhaseOf(anotherQuest))
            {
                // The next phase is checked before plain ordering because a next phase is also
                // unlocked by the same quest.
                return IListEntity.AfterType.InsteadSmooth;
            }

            // Unlocked by the other quest but not its next phase.
            return IListEntity.AfterType.Simple;
        }
    }
}
