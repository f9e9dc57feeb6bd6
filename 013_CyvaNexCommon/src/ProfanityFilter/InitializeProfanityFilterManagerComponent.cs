/*
 * When the component's owner enters the game hierarchy, it starts the profanity filter manager's
 * initialization.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Lime;

namespace CyvaNex.Common.ProfanityFilter
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Filtering/")]
    [TangerineTooltip("Когда компонент попадает в иерарахию, то запускает асинхронную инициализацию ProfanityFilterManager\nWhen the component enters the hierarchy, it starts the asynchronous ProfanityFilterManager initialization")]
    public class InitializeProfanityFilterManagerComponent :
        CyvinixComponent<InitializeProfanityFilterManagerComponent>
    {
        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // The null-conditional comparison skips the call both when the component has no owner
            // and when the owner is not in game, so detaching never triggers initialization.
            if (Owner?.IsInGame() == true) {
                ProfanityFilterManager.Instance.StartInitialization();
            }
        }
    }
}
