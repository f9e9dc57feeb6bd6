using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.SafeEventSystem
{
    public partial class SafeEventComponent
    {
        /// <summary>
        /// Filling follows SafeEventManager.Changed while started; the two buttons buy and show
        /// the event information.
        /// </summary>
        void CtorPartial()
        {
            fillStateHelper = new FillStateHelper(
                FillState,
                onStartState: () => SafeEventManager.Instance.Changed.Subscribe(ref safeEventSubscription, null, fillStateHelper.ModelChangedForSubscription),
                onCleanState: OnCleanState
            );
            buyOnClickReferenceHelper.Resetup(SubscribeBuyButton, UnsubscribeBuyButton);
            showOnClickReference.Resetup(SubscribeShowButton, UnsubscribeShowButton);
        }
    }
}
