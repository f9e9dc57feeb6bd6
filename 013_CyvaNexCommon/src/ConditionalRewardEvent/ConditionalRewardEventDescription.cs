using System;
using System.Collections.Generic;
using Yuzu;
using Lime;

namespace CyvaNex.Common.ConditionalRewardEvent
{
    /// <summary>
    /// Хранит описание простых наградных событий, которые проходятся и вручаются просто по условию.
    ///
    /// Stores a description of simple reward events that are passed and awarded simply by condition.
    /// </summary>
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Setup/")]
    [TangerineTooltip("Хранит описание простых наградных событий, которые проходятся и вручаются просто по условию.\nStores a description of simple reward events that are passed and awarded simply by condition.")]
    public class ConditionalRewardEventDescription : Frame
    {
        /// <summary>
        /// The list is created empty, so a description with no events yields an empty list rather
        /// than null.
        /// </summary>
        [YuzuMember]
        [TangerineTooltip("Описания всех условных евентов, которые бывают\nDescriptions of all conditional events that are")]
        public List<ConditionalRewardEventType> Events
        {
            get => events;
            [Obsolete("Yuzu Only")] set => events = value;
        }

        private List<ConditionalRewardEventType> events = new List<ConditionalRewardEventType>();
    }
}
