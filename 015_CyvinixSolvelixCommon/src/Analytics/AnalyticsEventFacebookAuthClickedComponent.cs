/*
 * Reports a Facebook auth button click to analytics through SolvelixAnalytics. Clicks made while
 * the current account is already a FacebookAccount are not reported.
 */
using Cyvinix.Core1.Common.Components;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Facebook.Authorization;
using Lime;

namespace Cyvinix.Solvelix.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Analytics/")]
	[TangerineTooltip("Компонент, отправляющий аналитическое событие о клике на кнопку авторизации Facebok.\nComponent that dispatches an analytic event about click on Facebook auth button.")]
	public class AnalyticsEventFacebookAuthClickedComponent : BaseOnClickComponent<AnalyticsEventFacebookAuthClickedComponent>
	{
		protected override void OnClick()
		{
			// The click is dropped when AuthorizationManager's UserAccount is already a
			// FacebookAccount, so only clicks from users on another or no account are tracked.
			if (AuthorizationManager.Instance.UserAccount is FacebookAccount) {
				return;
			}
            SolvelixAnalytics.Instance.TrackFacebookClickedEvent();
		}
	}
}
