/*
 * A fixed goal entry for a level, holding the target count, the goal type and the skinner that
 * styles its widget. As a list entity, its id is the goal type id.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game;

public class Match3GoalItem : IListEntity
{
    public readonly int Count;
    public readonly Match3GoalType GoalType;
    public readonly ISkinner Skinner;

    string IListEntity.EntityId => GoalType.Id;

    public Match3GoalItem(int count, Match3GoalType goalType, ISkinner skinner)
    {
        Count = count;
        GoalType = goalType;
        Skinner = skinner;
    }

    /// <summary>
    /// Returns the default AfterType for every other entity, so this entity expresses no ordering
    /// preference.
    /// </summary>
    IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => default;
}
