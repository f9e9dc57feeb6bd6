/*
 * Sends an "Inventory.Open" analytics event through a FillStateHelper whose lifetime follows the
 * owning widget. The helper is started when the owner enters the game and stopped when it leaves.
 * The callback it holds reads quest and item state at the moment it runs. It tracks the player
 * level plus two 0/1 flags under the common analytics tag.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Solvelix.Common.Analytics;
using Quarenia.Analytics;
using Lime;
using Robot.Layer3.Common.QuestSystem;
using System.Linq;

namespace Robot.Layer4.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Widget))]
	[TangerineMenuPath("Analytics/")]
	[TangerineTooltip(
		"Компонент, отправляющий аналитическое событие об открытии окна инвентаря." + "\n\n" +
		"Component that dispatches an analytic event about opening inventory window.")]
	public class AnalyticsEventInventoryOpenedComponent : CitronComponent<AnalyticsEventInventoryOpenedComponent>
	{
		/// <summary>
		/// Created once in the constructor and holding the tracking callback; afterwards it is only
		/// started and stopped.
		/// </summary>
		readonly FillStateHelper fillStateHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// A null owner gives null, which is not equal to true, so a detached component takes
			// the Stop branch.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		public AnalyticsEventInventoryOpenedComponent() : base()
		{
			fillStateHelper = new FillStateHelper(false, true, false, null, () =>
			{
				var hasPurchasableQuests = QuestManager.Instance.HasPurchasableQuests();
				// True when any enumerated thing is in the Owned state; an empty enumeration gives
				// false, so new_item_available is sent as 0.
				var hasNewItem = QuestManager.Instance.EnumerateOwnedThings().Any(thing => thing.State == QuestManager.ThingItem.ThingState.Owned);

				AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(
					"Inventory.Open",
					PrivacyRegulationsSeverity.NonViolating,
					("level", RobotGame.GetPlayerLevel()),
					("quest_available", (hasPurchasableQuests ? 1 : 0)),
					("new_item_available", (hasNewItem ? 1 : 0))),
					SolvelixAnalytics.AnalyticsCommonTag
				);
			});
		}
	}
}
