/*
 * Binds one shop bundle to a UI: it fills reward, error and price targets from ShopManager and
 * InAppPurchaseManager, keeps a countdown timer updated each frame and routes button clicks to
 * purchase or special-offer calls. The bundle id comes from the serialized ShopBundleId or, when a
 * list supplies an entity, from RuntimeShopBundleId, which takes precedence. Changes to the id and
 * to the owner's in-game status start or stop the two Condition values on fillStateHelper, whose
 * callbacks are FillState and OnCleanState. FillState keeps a ShopManager subscription for the
 * current id, so later bundle changes trigger another fill.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InAppPurchase;
using Lime;
using Yuzu;

namespace CyvaNex.Common.ShopSystem
{
	/// <summary>
	/// Компонент необходим для заполнения кнопки покупки.
	/// The component is needed to fill buy button.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Premium Shop/")]
	[TangerineTooltip("Компонент необходим для отображения всех возможных параметров ShopManager.\n\nThe component is needed to display all possible ShopManager parameters.")]
	public class ShopItemComponent : CitronComponent<ShopItemComponent>, IPropertyLocker, IListEntityComponent
	{
		/// <summary>
		/// Gated by the two Condition values; its callbacks are FillState, OnStartState and
		/// OnCleanState.
		/// </summary>
		private FillStateHelper<Condition> fillStateHelper;
		/// <summary>
		/// Id that itemSubscription currently listens to; FillState compares it with
		/// RealShopBundleId to decide whether to resubscribe.
		/// </summary>
		private string subscribedShopBundleId;
		private string runtimeShopBundleId;
		private ISubscription itemSubscription;
		/// <summary>
		/// Set by FillState only when timer targets exist, so OnUpdate skips the per-frame bundle
		/// lookup otherwise.
		/// </summary>
		private bool updateRequired;
		/// <summary>
		/// Passed back into GetBundleItem on each timer update together with the id.
		/// </summary>
		private ShopBundleItem reusableShopBundleItem;
		private LimeReferenceHelper<IRewardComponent> rewardReferenceHelper;
		private string shopBundleId;
		private readonly LimeReferenceHelper<Widget> buyWidgetReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> errorMessageReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> priceReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> timerReferenceHelper;
		private readonly LimeReferenceHelper<Widget> showSpecialOfferWidgetReferenceHelper;

		[YuzuMember]
		public string ShopBundleId
		{
			get => shopBundleId;
			// The Obsolete attribute makes the compiler warn on code that assigns this setter,
			// leaving it for Yuzu deserialization; the equality check avoids re-evaluating the
			// fill condition for an unchanged value.
			[Obsolete("Yuzu Only")]
			set
			{
				if (shopBundleId != value)
				{
					shopBundleId = value;
					OnBundleIdChangedPartial();
				}
			}
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> BuyWidgetReference
		{
			get => buyWidgetReferenceHelper;
			// The field is readonly, so a deserialized value is applied through SyncSetWith rather
			// than by assignment, keeping the instance that CtorPartial configured with Resetup.
			set => buyWidgetReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> ErrorMessageReference
		{
			get => errorMessageReferenceHelper;
			set => errorMessageReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> PriceReference
		{
			get => priceReferenceHelper;
			set => priceReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> TimerReference
		{
			get => timerReferenceHelper;
			set => timerReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> ShowSpecialOfferWidgetReference
		{
			get => showSpecialOfferWidgetReferenceHelper;
			set => showSpecialOfferWidgetReferenceHelper.SyncSetWith(value);
		}

		public SubscriptionHelper ShopBundleChanged { get; private set; }

		/// <summary>
		/// A non-null runtime id wins: with ShopBundleId "a" and runtime id null the result is "a";
		/// once ProvideEntity sets "b", it is "b".
		/// </summary>
		public string RealShopBundleId => runtimeShopBundleId ?? ShopBundleId;

		/// <summary>
		/// Write-only; ProvideEntity sets it when the component receives a list entity.
		/// </summary>
		public string RuntimeShopBundleId
		{
			set
			{
				if (runtimeShopBundleId != value)
				{
					runtimeShopBundleId = value;
					OnBundleIdChangedPartial();
				}
			}
		}

		public ShopItemComponent()
		{
			// Each reference defaults to a relative path; the buy and special-offer references
			// target widgets whose clicks are hooked, while the text and number ones are filled
			// with data.
			buyWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "ShopBuyButton",
				ReferenceTargetPathTypeEnum.Relative, false, false, null, null, null, null);
			errorMessageReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "ErrorMessageText",
				ReferenceTargetPathTypeEnum.Relative, false, true, "", null, null, null);
			priceReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "ShopBuyButton",
				ReferenceTargetPathTypeEnum.Relative, false, true, "", null, null, null);
			timerReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "TimerText",
				ReferenceTargetPathTypeEnum.Relative, false, true, "", null, null, null);
			showSpecialOfferWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "SpecialOfferButton",
				ReferenceTargetPathTypeEnum.Relative, false, false, null, null, null, null);
			CtorPartial();
		}

		/// <summary>
		/// Only external edits are locked, and only for the five reference properties; internal
		/// edits and any other name pass.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
				return false;

			switch (propertyName)
			{
				case "BuyWidgetReference":
				case "ErrorMessageReference":
				case "PriceReference":
				case "TimerReference":
				case "ShowSpecialOfferWidgetReference":
					return true;
			}

			return false;
		}

		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<Condition>(true, false, FillState, OnStartState, OnCleanState, null, null);
			ShopBundleChanged = new BasicSubscriptionHelper("ShopItemComponent", 50, null, null, null, null);
			// The subscribe and unsubscribe pair attaches Buy to each resolved button's Clicked
			// event and detaches it again.
			buyWidgetReferenceHelper.Resetup(
				button => button.Clicked += Buy,
				button => button.Clicked -= Buy,
				null);
			// Changes to these text and timer targets are reported to the fill helper as a model
			// change.
			errorMessageReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			priceReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			timerReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			showSpecialOfferWidgetReferenceHelper.Resetup(
				button => button.Clicked += ShowSpecialOffer,
				button => button.Clicked -= ShowSpecialOffer,
				null);
			// Reward targets are found on the owner rather than by path, and their changes also
			// count as a model change.
			rewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this, null,
				ReferenceTargetPathTypeEnum.Owner, false, true, null, null, null,
				fillStateHelper.ModelChangedForSubscription);
		}

		private void OnBundleIdChangedPartial()
		{
			// Null and empty ids both stop the OnBundleId condition, so nothing is filled without
			// an id.
			if (!string.IsNullOrEmpty(RealShopBundleId))
				fillStateHelper.Start(Condition.OnBundleId);
			else
				fillStateHelper.Stop(Condition.OnBundleId);
		}


		#region Lifecycle
		
		protected override void OnBuilt()
		{
			base.OnBuilt();
			// Evaluates the id condition once building is done, so an id already present at that
			// point starts OnBundleId.
			OnBundleIdChangedPartial();
		}

		protected override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
			if (!updateRequired)
				return;

			reusableShopBundleItem = ShopManager.Instance.GetBundleItem(RealShopBundleId, reusableShopBundleItem);
			// With 90 seconds of availability left each timer shows 90; a missing bundle or
			// availability time shows -1.
			foreach (var timerAcceptor in timerReferenceHelper.EnumerateReferencedInstances())
				timerAcceptor.Number = reusableShopBundleItem?.AvailabilityTime?.TotalSeconds ?? -1;
		}
		
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			var owner = Owner;
			// Requires an owner that is in game; otherwise the OnInGame condition stops.
			if (owner != null && owner.IsInGame())
				fillStateHelper.Start(Condition.OnInGame);
			else
				fillStateHelper.Stop(Condition.OnInGame);
		}

		#endregion
		
		void Buy()
		{
			// Does nothing without an id or when ShopManager has no bundle for it; otherwise
			// purchases by the bundle's type.
			if(RealShopBundleId == null)
				return;
			var bundleItem = ShopManager.Instance.GetBundleItem(RealShopBundleId);
			if (bundleItem != null)
				ShopManager.Instance.Purchase(bundleItem.Type);
		}
		
		void ShowSpecialOffer()
		{
			if(RealShopBundleId == null)
				return;
			ShopManager.Instance.ShowSpecialOffer(RealShopBundleId);
		}
		
		private void FillState(bool animated)
		{
			updateRequired = false;
			if (RealShopBundleId != subscribedShopBundleId)
			{
				// Drops the listener for the previous id before subscribing to the new one, so
				// only the current bundle's changes trigger refills.
				itemSubscription?.Unsubscribe();
				ShopManager.Instance.BundleChanged.Subscribe(ref itemSubscription, RealShopBundleId,
					_ =>
					{
						fillStateHelper.ModelChanged();
					});
				subscribedShopBundleId = RealShopBundleId;
			}

			var bundleItem = ShopManager.Instance.GetBundleItem(RealShopBundleId);
			// Without a bundle the targets keep their previous values, the timer flag stays false
			// and ShopBundleChanged is not notified.
			if (bundleItem == null)
				return;

			foreach (var rewardInstance in rewardReferenceHelper.EnumerateReferencedInstances())
				rewardInstance.ProvideType(bundleItem.Type.Reward);

			foreach (var text in errorMessageReferenceHelper.EnumerateReferencedInstances())
				text.Text = bundleItem.ErrorMessage ?? "";

			// Price text comes from the in-app store item matched by the bundle type's StoreId.
			var inAppItem = InAppPurchaseManager.Instance.GetItem(bundleItem.Type.StoreId);

			foreach (var priceText in priceReferenceHelper.EnumerateReferencedInstances())
				priceText.Text = inAppItem.Type.HumanReadablePrice;
			
			updateRequired = true && timerReferenceHelper.EnumerateReferencedInstances().Any();

			// Listeners hear about the bundle only after a fill that found it.
			ShopBundleChanged?.Notify();
		}

		private void OnStartState()
		{
		}

		private void OnCleanState()
		{
			itemSubscription?.Unsubscribe();
			// Clearing the id forces FillState to subscribe again on the next fill.
			subscribedShopBundleId = null;
		}

		public void ProvideEntity(IListEntity entity, bool animated,
			IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			// Other entity types leave the runtime id unchanged.
			if (entity is ShopBundleItem shopItem)
				RuntimeShopBundleId = shopItem.Type.Id;
		}

		private enum Condition
		{
			OnInGame,
			OnBundleId,
		}
	}
}
