/*
 * Editor component that makes a referenced widget open the store rating page when clicked. The
 * referenced widget is managed through a reference helper created in the constructor and set up
 * with subscribe and unsubscribe actions, and the property is locked against external edits.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace CyvaNex.Common.RateUs
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("RateUs/")]
    [TangerineTooltip("Открывает оценку приложения в сторе.\nOpens app rating in the store.")]
    public class RateUsOpenStoreOnClickComponent :
        CyvinixComponent<RateUsOpenStoreOnClickComponent>,
        IPropertyLocker
    {
        private readonly LimeReferenceHelper<Widget> onClickWidgetWidgetReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Ссылка на виджет, при нажатии на который, открывается оценка приложения в магазине приложений.\nA link to a widget that, when clicked, opens the app's rating in the app store.")]
        public LimeReferenceHelper<Widget> OnClickWidgetReference
        {
            get => onClickWidgetWidgetReferenceHelper;
            // Syncs the existing readonly helper from the deserialized value instead of replacing
            // it, so the handlers set up in the constructor stay in place.
            set => onClickWidgetWidgetReferenceHelper.SyncSetWith(value);
        }

        public RateUsOpenStoreOnClickComponent()
        {
            onClickWidgetWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this);
            CtorPartial();
        }

        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            // Only external edits are locked, and only for the widget reference; internal changes
            // and every other property stay editable.
            if (!isExternal) return false;
            switch (propertyName)
            {
                case nameof(OnClickWidgetReference):
                    return true;
            }
            return false;
        }

        private void CtorPartial()
        {
            // Both handlers read RateUsManager.Instance when they run, so the manager must be
            // activated before a widget is hooked. Unsubscribing works because a delegate with the
            // same target and method compares equal, as long as Instance has not changed.
            onClickWidgetWidgetReferenceHelper.Resetup(
                widget => widget.Clicked += RateUsManager.Instance.OpenStorePage,
                widget => widget.Clicked -= RateUsManager.Instance.OpenStorePage
            );
        }
    }
}
