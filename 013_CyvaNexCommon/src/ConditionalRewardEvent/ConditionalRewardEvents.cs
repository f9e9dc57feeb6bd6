/*
 * Two IConditionalRewardEvents implementations: one forwards claim and increment calls to Play
 * Games achievements under its own id, and the compound one fans each call out to every entry of
 * its list in order, which allows nesting.
 */
using System.Collections.Generic;
using CyvaNex.Common.Google.PlayGames;
using Yuzu;
using Lime;

namespace CyvaNex.Common.ConditionalRewardEvent
{
    /// <summary>
    /// Наградное событие
    /// </summary>
    public class ConditionalRewardEvents : IConditionalRewardEvents
    {
        public void OnClaimEvent()
        {
            // Claiming unlocks the achievement whose id is ConditionalRewardEventId.
            PlayGamesServicesManager.Services.UnlockAchievement(ConditionalRewardEventId);
        }

        public void OnIncrement(int increment)
        {
            // Progress is passed through unchanged as the achievement increment.
            PlayGamesServicesManager.Services.IncrementAchievement(ConditionalRewardEventId, increment);
        }

        private string conditionalRewardEventId;

        [YuzuMember]
        public string ConditionalRewardEventId
        {
            get => conditionalRewardEventId;
            [System.Obsolete("Yuzu Only")] set => conditionalRewardEventId = value;
        }
    }
    
    /// <summary>
    /// Составное наградное событие
    /// </summary>
    public class CompoundConditionalRewardEvents : IConditionalRewardEvents
    {
        /// <summary>
        /// Implemented explicitly, so these methods are reachable only through the interface; an
        /// empty list does nothing.
        /// </summary>
        void IConditionalRewardEvents.OnIncrement(int increment)
        {
            foreach (var conditionalRewardEvent in List)
            {
                conditionalRewardEvent.OnIncrement(increment);
            }
        }

        void IConditionalRewardEvents.OnClaimEvent()
        {
            foreach (var conditionalRewardEvent in List)
            {
                conditionalRewardEvent.OnClaimEvent();
            }
        }

        /// <summary>
        /// Has no setter or initializer, so it returns null.
        /// </summary>
        public string ConditionalRewardEventId { get; }

        [YuzuMember]
        [TangerineStaticProperty]
        public List<IConditionalRewardEvents> List { get; private set; } = new List<IConditionalRewardEvents>();
    }
}
