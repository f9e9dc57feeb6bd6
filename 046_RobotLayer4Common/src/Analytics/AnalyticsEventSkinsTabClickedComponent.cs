/*
 * When the owning widget is clicked, this sends a "Skins.Tap" analytics event under the common
 * tag. The event carries the player level and whether QuestManager reports purchasable quests.
 */
using Cyvinix.Core1.Common.Components;
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Lime;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;

namespace Robot.Layer4.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Analytics/")]
	[TangerineTooltip("Компонент, отправляющий аналитическое событие о клике на вкладку скинов.\n\n" +
		"Component that dispatches an analytic event about clicking on skins button.")]
	public class AnalyticsEventSkinsTabClickedComponent : BaseOnClickComponent<AnalyticsEventSkinsTabClickedComponent>
	{
		protected override void OnClick()
		{
			var questHasUnlockedByUserSkins = QuestManager.Instance.HasPurchasableQuests();
			var analyticsEvent = new CustomAnalyticsEvent("Skins.Tap", PrivacyRegulationsSeverity.Violating, new (string, object)[]
			{
				("level", RobotGame.GetPlayerLevel()),
				("quest_available", questHasUnlockedByUserSkins),
			});
			AnalyticsManager.Instance.TrackEvent(analyticsEvent, SolvelixAnalytics.AnalyticsCommonTag);
		}
	}
}
