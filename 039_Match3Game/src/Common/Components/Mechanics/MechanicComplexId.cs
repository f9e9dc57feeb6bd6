/*
 * Serializable identifier of a mechanic: a required string Id, plus an optional goal type used for
 * lookups by goal.
 */
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
	public class MechanicComplexId
	{
		[YuzuRequired]
        [TangerineTooltip("Идентификатор механики.\n\nMechanic Id")]
        public string Id { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// May stay null; goal-type lookups then skip this entry.
        /// </summary>
        [YuzuMember]
        [TangerineTooltip("Идентификатор механики по типу цели.\n\nMechanic Id by goal type")]
        public SerializableGoalType IdByGoalType { get; [Obsolete("Yuzu Only")] set; }
	}
}
