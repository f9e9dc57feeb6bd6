/*
 * Exposes ShopManager's current state as a string result that updates each time the manager's
 * Changed event fires. The string is "Absent" when no manager instance exists.
 */
extern alias YuzuToYuzuHelpers;

using System;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Extensions;

namespace CyvaNex.Common.ShopSystem
{
    [TangerineTooltip(
@"Нужен для проксирования состояния ShopManager.

Needed for proxying the ShopManager state.")]
    public class ShopManagerStateProvider : IStateProvider
    {
        public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
        {
            new DelegatableNaiveResultSubscription<string>(
                out subscription,
                holder => ShopManager.Instance?.Changed.Subscribe(
                    ref holder.Subscription,
                    onChanged: onChanged),
                () =>
                {
                    // The "G" format returns the enum member name, or the number if no member
                    // matches.
                    var output = ShopManager.Instance?.State.ToString("G");
                    return output ?? "Absent";
                },
                holder => holder.Subscription?.Unsubscribe()
                ).Start();
        }

        [TangerineStaticProperty]
        [TangerineReadOnly]
        [TangerineInspect]
        public string AvailableStates => $"{EnumExtensions.EnumToJoinString<ShopManager.StateType>(", ")}, Absent";
    }
}
