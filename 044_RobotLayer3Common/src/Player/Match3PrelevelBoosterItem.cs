/*
 * Holds a prelevel booster's count, availability and type, fixed at construction, as an entity
 * that an entities list can show. Its entity id is the booster type's Id. The availability-info
 * callback is optional, and ShowAvailabilityInfo skips it when it is null.
 */
using Cyvinix.Core1.Common.EntitiesLists;
using Robot.Layer3.Common.Match3Game;
using Lime;
using System;

namespace Robot.Layer3.Common.Player
{
    public class Match3PrelevelBoosterItem : IListEntity
    {
        public readonly int Count;
        public readonly bool Available;

        public readonly Match3PrelevelBoosterType Type;
        private readonly Action<Node> showAvailabilityInfo;

        string IListEntity.EntityId => Type.Id;

        public Match3PrelevelBoosterItem(int count, bool available, Match3PrelevelBoosterType type,
            Action<Node> showAvailabilityInfo)
        {
            Count = count;
            Available = available;
            Type = type;
            this.showAvailabilityInfo = showAvailabilityInfo;
        }

        public void ShowAvailabilityInfo(Node skinnedNode)
        {
            showAvailabilityInfo?.Invoke(skinnedNode);
        }

        /// <summary>
        /// Returns default(AfterType) whatever the arguments are, so this entity states no ordering
        /// relative to any other entity.
        /// </summary>
        public IListEntity.AfterType IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => default;
    }
}
