/*
 * Exposes SupportManager's state as a string for state-driven bindings. It subscribes to the
 * manager's Changed helper and reports the enum name, falling back to Unavailable while no manager
 * is active.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.SupportManager
{
    [TangerineTooltip("Нужен для проксирования состояния SupportManager.\n\nNeeded for proxying the SupportManager state.")]
    public class SupportManagerStateProvider : IStateProvider
    {
        void IStateProvider.Subscribe(out IResultSubscription<string> subscription, System.Action onChanged, IContextSeeker contextSeeker)
        {
            new DelegatableNaiveResultSubscription<string>(
                out subscription,
                holder => SupportManager.Instance?.Changed.Subscribe(ref holder.Subscription, onChanged: onChanged),
                () => (SupportManager.Instance?.State ?? SupportManager.SupportState.Unavailable).ToString("G"),
                holder => holder.Subscription?.Unsubscribe()
            ).Start();
        }

        [TangerineReadOnly, TangerineInspect, TangerineStaticProperty]
        public string AvailableStates => EnumExtensions.EnumToJoinString<SupportManager.SupportState>(", ");
    }
}
