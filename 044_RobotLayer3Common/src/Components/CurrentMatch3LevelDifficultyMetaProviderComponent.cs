/*
 * Exposes the level that Match3Manager currently holds as a level difficulty meta provider.
 * CurrentMeta is read from that level on every access. MetaChanged is a subscription helper wired
 * to the manager's Subscribe and Unsubscribe methods, so consumers are notified through the
 * manager's own events.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.LevelDifficultyEvent;
using Lime;
using Robot.Layer3.Common.Match3Game;

namespace Robot.Layer3.Common.Components
{
    [TangerineTooltip("Реализует LevelDifficultyMetaProvider, который нужен для работы\nLevelDifficultyEventComponent и LevelDifficultyEventStateProvider.\nВ данном случае отдает в качестве LevelDifficultyMetaProvider текущий уровень,\nкоторый стоит в очереди на игру в Match3Manager.\n\nImplements LevelDifficultyMetaProvider, which is required for\nLevelDifficultyEventComponent and LevelDifficultyEventStateProvider to work.\nIn this case, the current level that is in the queue for the game in\nMatch3Manager is given as the LevelDifficultyMetaProvider.")]
    public class CurrentMatch3LevelDifficultyMetaProviderComponent :
        CitronComponent<CurrentMatch3LevelDifficultyMetaProviderComponent>, ILevelDifficultyMetaProvider
    {
        SubscriptionHelper ILevelDifficultyMetaProvider.MetaChanged => metaChanged;

        /// <summary>
        /// Null both when there is no current level and when the level does not implement
        /// ILevelDifficultyMetaProvider.
        /// </summary>
        LevelDifficultyMeta ILevelDifficultyMetaProvider.CurrentMeta =>
            ((Match3Manager.Instance.CurrentLevel)
                as ILevelDifficultyMetaProvider)?.CurrentMeta;

        private readonly SubscriptionHelper metaChanged;

        public CurrentMatch3LevelDifficultyMetaProviderComponent()
        {
            // Match3Manager.Instance is read once here, so the helper stays bound to the manager
            // that existed when this component was constructed.
            metaChanged = new LegacySubscriptionHelper(
                nameof(NextMatch3LevelDifficultyMetaProviderComponent),
                64,
                Match3Manager.Instance.Subscribe,
                Match3Manager.Instance.Unsubscribe
            );
        }
    }
}
