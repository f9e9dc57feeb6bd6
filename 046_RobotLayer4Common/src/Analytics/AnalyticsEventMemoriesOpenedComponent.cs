/*
 * Sends a "Memories.Open" analytics event through a FillStateHelper that is started while the
 * owner is in the game and stopped when it leaves. The callback checks for purchasable quests and
 * for any card in the "Memory" list still in the Owned state. It then tracks the player level with
 * those two results as 0/1 values.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Lime;
using Robot.Layer3.Common.QuestSystem;
using System;
using System.Linq;
using CyvaNex.Common.InGameCollectableCards;

namespace Robot.Layer4.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Analytics/")]
	[TangerineTooltip(
		"Компонент, отправляющий аналитическое событие об открытии окна воспоминаний." + "\n\n" +
		"Component that dispatches an analytic event about opening memories window."
	)]
	public class AnalyticsEventMemoriesOpenedComponent : CitronComponent<AnalyticsEventMemoriesOpenedComponent>
	{
		/// <summary>
		/// Built once in the constructor around the tracking lambda; OnInGameOwnerChanged only
		/// switches it on and off.
		/// </summary>
		readonly FillStateHelper fillStateHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// A null owner makes the comparison false, so losing the owner stops the helper.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		public AnalyticsEventMemoriesOpenedComponent() : base()
		{
			fillStateHelper = new FillStateHelper(false, true, false, null, () =>
			{
				var hasPurchasableQuests = QuestManager.Instance.HasPurchasableQuests();
				// Any stops at the first card in the Owned state; no matching cards or an empty
				// list give false, sending new_memory_available as 0.
				var hasNewMemory = InGameCollectableCardsManager.Instance
					.EnumerateSortedOwnedInGameCollectableCardItemsByListId("Memory")
					.Any(memory => memory.State == InGameCollectableCardsManager.ItemState.Owned);

				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Memories.Open",
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("quest_available", (hasPurchasableQuests ? 1 : 0)),
					("new_memory_available", (hasNewMemory ? 1 : 0))),
					SolvelixAnalytics.AnalyticsCommonTag
				);
			});
		}
	}
}
