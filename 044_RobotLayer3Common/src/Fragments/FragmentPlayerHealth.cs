/*
 * A popup showing the player's lives, a refill timer and a button to buy lives. When the popup
 * appears, it fetches the restore-health purchase and subscribes FillState to PlayerHealth. When
 * it disappears, it unsubscribes. FillState refreshes the lives count and the purchase info, while
 * OnUpdating refreshes the timer every frame. A purchase that reports success closes the popup
 * through OnEscape.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Robot.Layer3.Common.Common;
using Robot.Layer3.Common.Player;
using Yuzu;

namespace Robot.Layer3.Common.Fragments
{
	public class FragmentPlayerHealth : PopupFragment
	{
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет покупки здоровья.\nLink to widget health purchases.")]
		public LimeReferenceHelper<Widget> PurchaseLivesWidgetReference {
			get => purchaseLivesWidgetReferenceHelper;
			[Obsolete("Yuzu Only")] set => purchaseLivesWidgetReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на INumberAcceptor количества здоровья.\nLink to INumberAcceptor health count.")]
		public LimeReferenceHelper<INumberAcceptor> LivesCountWidgetReference {
			get => livesCountWidgetReferenceHelper;
			[Obsolete("Yuzu Only")] set => livesCountWidgetReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на INumberAcceptor таймера здоровья.\nLink to INumberAcceptor health timer.")]
		public LimeReferenceHelper<INumberAcceptor> LivesTimerWidgetReference {
			get => livesTimerWidgetReferenceHelper;
			[Obsolete("Yuzu Only")] set => livesTimerWidgetReferenceHelper.SyncSetWith(value);
		}
		
		private const string ScenePath = "Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentPlayerHealthPopup";

		/// <summary>
		/// Null until OnAppeared fetches it. The null checks below cover the time before that.
		/// </summary>
		private IInGamePurchaseType healthPurchase;
		
		private readonly LimeReferenceHelper<Widget> purchaseLivesWidgetReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> livesCountWidgetReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> livesTimerWidgetReferenceHelper;
		
		/*************************************************************************/
		#region Яку/Yuzu
		/*************************************************************************/
		[Obsolete("Yuzu Only")]
		public FragmentPlayerHealth()
		{
			purchaseLivesWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "");
			livesCountWidgetReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "");
			livesTimerWidgetReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "");
			
			CtorPartial();
		}
		
		private void CtorPartial()
		{
			// The purchase widget gets paired Clicked hook and unhook handlers, with FillState as
			// the third argument.
			purchaseLivesWidgetReferenceHelper.Resetup(
				self => self.Clicked += OnPurchaseButtonClicked,
				self => self.Clicked -= OnPurchaseButtonClicked,
				FillState);

			// The count widgets need no event handlers, only FillState.
			livesCountWidgetReferenceHelper.Resetup(null, null, FillState);
		}
		#endregion Яку/Yuzu
		/*************************************************************************/
		
		/*************************************************************************/
		#region Обновление стейта/Update state
		protected override void OnUpdating(float delta)
		{
			// The timer is rewritten every frame from DisplayedTime before base updating, so it
			// keeps counting between PlayerHealth notifications.
			foreach (var widget in livesTimerWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				widget.Number = PlayerHealth.Instance.DisplayedTime.TotalSeconds;
			}
			
			base.OnUpdating(delta);
		}

		private void FillState()
		{
			foreach (var widget in livesCountWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				// The count comes from CalculateHealth each time FillState runs.
				widget.Number = PlayerHealth.Instance.CalculateHealth();
			}
			
			foreach (var widget in purchaseLivesWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				// Skipped while there is no purchase or no purchase conditions.
				healthPurchase?.PurchaseConditions?.ShowFullInfoOfFirstImmediately(widget);
			}
		}

		private void OnPurchaseButtonClicked()
		{
			// A click before the purchase is fetched, or when none exists, does nothing.
			if (healthPurchase == null) return;
			InGamePurchaseManager.Instance.TryStartPurchaseProcess(
				healthPurchase, 
				new DefaultNodesContextSeeker(this), 
				data =>
				{
					// The popup closes only when the first tuple item is true. Otherwise it stays
					// open.
					if(data.Item1) OnEscape();
				});
		}
		#endregion Обновление стейта/Update state
		/*************************************************************************/

		protected override void OnBuilt()
		{
			// Unlike the quest-currency popup, the flag is set before base.OnBuilt runs.
			HitTestTarget = true;
			base.OnBuilt();
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			// The purchase is fetched again on each appearance, so a later showing picks up the
			// current one.
			healthPurchase = PlayerHealth.Instance.GetRestoreHealthPurchase();
			// Paired with the Unsubscribe in OnDisappeared, so a hidden popup gets no updates.
			PlayerHealth.Instance.Subscribe(FillState);
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			PlayerHealth.Instance.Unsubscribe(FillState);
		}

		public static FragmentPlayerHealth Create() => Load<FragmentPlayerHealth>(ScenePath, new FragmentPlayerHealth());
	}
}
