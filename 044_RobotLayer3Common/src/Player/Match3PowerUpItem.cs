/*
 * Holds a power-up's count, availability and type, fixed at construction, along with an optional
 * callback that shows availability info on a given node. ShowAvailabilityInfo forwards the node to
 * that callback and does nothing when no callback was given.
 */
using Robot.Layer3.Common.Match3Game;
using Lime;
using System;
using Yuzu;

namespace Robot.Layer3.Common.Player
{
    public class Match3PowerUpItem
    {
        public readonly int Count;
        public readonly bool Available;

        public readonly Match3PowerUpType Type;
        private readonly Action<Node> showAvailabilityInfo;

        public Match3PowerUpItem(int count, bool available, Match3PowerUpType type, Action<Node> showAvailabilityInfo)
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
    }
}
