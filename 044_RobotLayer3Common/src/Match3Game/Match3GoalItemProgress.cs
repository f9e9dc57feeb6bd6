/*
 * A snapshot of progress toward one goal item: how many have been collected and the completion
 * state. The goal widget combines Type with the goal type's IsResource flag to choose which number
 * and animation to show.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game;

public class Match3GoalItemProgress
{
    public enum TargetType
    {
        NotComplete,
        Complete,
        Unnecessary
    }

    public readonly Match3GoalItem GoalItem;
    public readonly int CollectedCount;
    public readonly TargetType Type;

    public Match3GoalItemProgress(Match3GoalItem goalItem, int collectedCount, TargetType type)
    {
        GoalItem = goalItem;
        CollectedCount = collectedCount;
        Type = type;
    }
}
