/*
 * Makes a tap on an optional child widget named PopupBackground dismiss the popup. On appearing,
 * the widget becomes hit-testable over its bounding rectangle and its clicks go to OnEscape. When
 * the popup starts to disappear, hit testing is turned off again and the click handlers are
 * cleared.
 */
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using System;

namespace Robot.Layer3.Common.Common
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Fragments/")]
    public class PopupFragment: Fragment
    {
        [Obsolete("Yuzu Only")]
        public PopupFragment()
        {
            // The parameterless constructor always uses fragment layer 50.
            Setup(50);
        }

        PopupFragment(int fragmentLayer) : base(fragmentLayer)
        {

        }
        
        protected sealed override void Setup(int fragmentLayer) => base.Setup(fragmentLayer);

        private Widget backgroundWidget;

        protected override void OnAppeared()
        {
            base.OnAppeared();
            backgroundWidget = TryFind<Widget>("PopupBackground");
            if (backgroundWidget == null) return;
            backgroundWidget.HitTestTarget = true;
            backgroundWidget.HitTestMethod = HitTestMethod.BoundingRect;
            backgroundWidget.Clicked += OnEscape;
        }

        protected override void OnWillDisappear()
        {
            base.OnWillDisappear();
            if (backgroundWidget == null) return;
            backgroundWidget.HitTestTarget = false;
            // Assigning null removes every Clicked handler on the widget, not only OnEscape.
            backgroundWidget.Clicked = null;
        }
    }
}
