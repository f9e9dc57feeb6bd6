/*
 * When the owner enters the game, runs the marker "True" or "False" in the owner's "Spends"
 * animation. The choice depends on whether the current Match3 level reports spends acquired, and
 * "False" is used when there is no current level.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Robot.Layer3.Common.Match3Game;

namespace Robot.Layer3.Common.Components
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Match3/")]
    [TangerineTooltip("Нужен для запуска анимации в зависимости от того была/будет ли потрачена жизнь в текущем М3\n\nNeeded to start animation depending on whether life was / will be spent in the current M3.")]
    public class Match3SpendsAcquiredModeComponent : CitronComponent<Match3SpendsAcquiredModeComponent>
    {
        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            if (Owner?.IsInGame() == true) {
                var spendsAcquired =
                    Match3Manager.Instance.CurrentLevel?.IsSpendsAcquired() ?? false;
                Owner?.TryRunAnimation(spendsAcquired.ToString(), "Spends");
            }
        }
    }
}
