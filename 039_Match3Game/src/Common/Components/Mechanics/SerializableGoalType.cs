/*
 * Stores a goal type as its enum name text under the Yuzu key "Type", with the Type property
 * converting between that text and the enum.
 */
using Cyvinix.Core1.Common.Extensions;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
    public class SerializableGoalType
    {
        [TangerineInspect]
        [TangerineTooltip("Тип цели.\n\nThe goal type")]
        public GoalType Type
        {
            // Empty or unrecognised stored text reads back as GoalTypeHelper.NonGoal.
            get => TypeStored.ParseEnumOrDefault(GoalTypeHelper.NonGoal, false);
            // Setting NonGoal stores an empty string instead of its name.
            [Obsolete("Yuzu Only")]
            set => TypeStored = value == GoalTypeHelper.NonGoal ? string.Empty : value.ToString();
        }

        [YuzuMember("Type")]
        [TangerineIgnore]
        public string TypeStored { get; [Obsolete("Yuzu Only")] set; } = string.Empty;
    }
}
