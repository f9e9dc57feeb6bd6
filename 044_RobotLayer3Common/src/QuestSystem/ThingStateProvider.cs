/*
 * Reports, as a string, the state of the thing that the nearest ThingTypeComponent in context
 * points at. It re-reads that state each time QuestManager signals a change.
 */
using System;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;
using Lime;

namespace Robot.Layer3.Common.QuestSystem
{
    [TangerineTooltip("Нужен для проксирования состояния предмета у игрока\n\nNeeded to proxy the state of the item from the player.")]
    public class ThingStateProvider : IStateProvider
    {
        /// <summary>
        /// The thing id is read once here, so a later RuntimeThingId change on the component does
        /// not retarget this subscription. With no component in context the subscription is null. A
        /// missing item yields "Absent", otherwise the state's enum name.
        /// </summary>
        public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
        {
            var context = contextSeeker?.FindContext<ThingTypeComponent>();

            if (context == null)
            {
                subscription = null;
                return;
            }

            var thingId = context.RealThingId;

            new DelegatableNaiveResultSubscription<string>(
                out subscription,
                _ => QuestManager.Instance.Subscribe(onChanged),
                () => QuestManager.Instance.GetThingItem(thingId)?.State.ToString("G") ?? "Absent",
                _ => QuestManager.Instance.Unsubscribe(onChanged)
            ).Start();
        }

        [TangerineInspect, TangerineReadOnly, TangerineStaticProperty]
        public string AvailableStates => EnumExtensions.EnumToJoinString<QuestManager.ThingItem.ThingState>(", ") + ", Absent";
    }
}
