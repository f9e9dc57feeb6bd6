/*
 * Reports to analytics when the PiggyBank event window opens, as an "EventIcon" event. The
 * callback is driven by a FillStateHelper, which is started while the owner is in game and stopped
 * otherwise. The SafeEventComponent on the same owner tells whether this open is the first one.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.SafeEventSystem;
using Quarenia.Analytics;
using Lime;

namespace Cyvinix.Solvelix.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Solvelix/")]
	[TangerineTooltip("Отправка события в аналитику об открытии окна игрового события PiggiBank.\nSending an event to the analyst about the opening of the Piggy Bank event window.")]
	public class AnalyticsEventSafeEventOpenedComponent : CitronComponent<AnalyticsEventSafeEventOpenedComponent>
	{
		private readonly FillStateHelper fillStateHelper;

		public AnalyticsEventSafeEventOpenedComponent()
		{
			fillStateHelper = new FillStateHelper(false, true, false, null, OnOpened);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true) {
				fillStateHelper.Start();
			} else {
				fillStateHelper.Stop();
			}
		}

		private void OnOpened()
		{
			// The owner and its SafeEventComponent may both be missing. In that case the status is
			// always "show" and nothing is marked as watched.
			var safeEventComponent = Owner?.Components.Get<SafeEventComponent>();
			// On the first open IsWatchedByPlayer is false, so "show" is sent. The flag is then
			// set, so later opens send "click".
			bool isWatchedByPlayer = safeEventComponent?.IsWatchedByPlayer == true;
			var analyticEvent = new CustomAnalyticsEvent("EventIcon", PrivacyRegulationsSeverity.Violating,
				("event_id", "PiggyBank"),
				("icon_status", isWatchedByPlayer ? "click" : "show"),
				("offer_id", 0)
			);
            AnalyticsManager.Instance.TrackEvent(analyticEvent, new[] { SolvelixAnalytics.AnalyticsCommonTag });
            // The flag is set only after tracking, so the current event still reports the earlier
            // status.
            if (safeEventComponent != null) {
                safeEventComponent.IsWatchedByPlayer = true;
            }
		}
	}
}
