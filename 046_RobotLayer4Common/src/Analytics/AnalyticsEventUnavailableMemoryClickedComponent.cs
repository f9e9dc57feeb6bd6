/*
 * When the owning widget is clicked, this reads its card id and looks up the matching collectable
 * item. It sends a "Memories.MemoryChoose" analytics event only when that item is null or
 * Unavailable.
 */
using Cyvinix.Core1.Common.Components;
using CyvaNex.Common.InGameCollectableCards;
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
	[TangerineTooltip("Компонент, отправляющий аналитическое событие о клике на закрытое воспоминание.\n\n" +
		"Component that sends an analytic click event to a closed memory.")]
	public class AnalyticsEventUnavailableMemoryClickedComponent : BaseOnClickComponent<AnalyticsEventUnavailableMemoryClickedComponent>, IPropertyLocker
	{
		protected override void OnClick()
		{
			// If there is no owner or no card-type component, the lookup uses an empty id.
			var memoryId = Owner?.Components.Get<InGameCollectableCardTypeComponent>()?.CardId ?? "";
			var item = InGameCollectableCardsManager.Instance.GetItem(memoryId);
			// The property pattern does not match a null item, so a missing item is reported as
			// well. Only a found item in another state returns early.
			if (item is { State: not InGameCollectableCardsManager.ItemState.Unavailable })
			{
				return;
			}
			var questHasUnlockedByUserSkins = QuestManager.Instance.HasPurchasableQuests();
			// is_new is always 0, and memory_state is always the integer value of Unavailable.
			var analyticsEvent = new CustomAnalyticsEvent("Memories.MemoryChoose", PrivacyRegulationsSeverity.Violating, new (string, object)[]
			{
				("memory_id", memoryId),
				("is_new", 0),
				("level", RobotGame.GetPlayerLevel()),
				("memory_state", ((int) InGameCollectableCardsManager.ItemState.Unavailable)),
				("quest_available", questHasUnlockedByUserSkins ? 1 : 0),
			});
			AnalyticsManager.Instance.TrackEvent(analyticsEvent, SolvelixAnalytics.AnalyticsCommonTag);
		}
	}
}
