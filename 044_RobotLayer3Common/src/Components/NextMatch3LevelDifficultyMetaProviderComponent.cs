/*
 * Supplies the difficulty meta of the next Match3 level. Each read of CurrentMeta asks
 * Match3MetaManager for the next-level preview and returns its LevelDifficultyMeta, or null when
 * there is no preview or no such meta. MetaChanged is tied to the meta manager's Subscribe and
 * Unsubscribe methods.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.LevelDifficultyEvent;
using Lime;
using Robot.Layer3.Common.Match3Meta;

namespace Robot.Layer3.Common.Components
{
    
    [TangerineRegisterComponent]
    [TangerineMenuPath("Level Difficulty/")]
    [TangerineTooltip("Компонент необходим для пробрасывает данные по сложности следующего уровня в\nLevelDifficultyEventComponent\n\nThe component is required for forwarding data on the complexity of the next level to\nthe LevelDifficultyEventComponent.")]
    public class NextMatch3LevelDifficultyMetaProviderComponent :
        CitronComponent<NextMatch3LevelDifficultyMetaProviderComponent>, ILevelDifficultyMetaProvider
    {
        SubscriptionHelper ILevelDifficultyMetaProvider.MetaChanged => metaChanged;

        LevelDifficultyMeta ILevelDifficultyMetaProvider.CurrentMeta =>
            Match3MetaManager.Instance.GetNextLevelPreview()?
                .FindMetaOrDefault<LevelDifficultyMeta>();

        private readonly SubscriptionHelper metaChanged;

        public NextMatch3LevelDifficultyMetaProviderComponent()
        {
            // Match3MetaManager.Instance is captured here once, when the component is constructed.
            metaChanged = new LegacySubscriptionHelper(
                nameof(NextMatch3LevelDifficultyMetaProviderComponent),
                64,
                Match3MetaManager.Instance.Subscribe,
                Match3MetaManager.Instance.Unsubscribe
            );
        }
    }
}
