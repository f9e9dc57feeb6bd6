/*
 * Sends an "Updates.ForceUpdateShow" analytics event with a count of 1 and the common Solvelix
 * tag. The event is sent from the callback given to a FillStateHelper. That helper is started
 * while the owning widget is in game and stopped when it leaves.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Quarenia.Analytics;
using Lime;

namespace Cyvinix.Solvelix.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Solvelix/")]
	[TangerineTooltip("Компонент, отправляющий аналитическое событие о показе окна насильного обновления.\nComponent that dispatches an analytic event about opening force update window.")]
	public class AnalyticsEventForcedUpdateShowedComponent : CitronComponent<AnalyticsEventForcedUpdateShowedComponent>
	{
		private readonly FillStateHelper fillStateHelper;

		/// <summary>
		/// The helper runs only while the owner is in game. A null owner counts as not in game and
		/// stops it.
		/// </summary>
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true) {
				fillStateHelper.Start();
			} else {
				fillStateHelper.Stop();
			}
		}

		public AnalyticsEventForcedUpdateShowedComponent()
		{
			fillStateHelper = new FillStateHelper(false, true, false, null, () =>
			{
                var analyticEvent = new CustomAnalyticsEvent("Updates.ForceUpdateShow", PrivacyRegulationsSeverity.Violating, ("count", 1));
                AnalyticsManager.Instance.TrackEvent(analyticEvent, new[] { SolvelixAnalytics.AnalyticsCommonTag });
            });
		}
	}
}
