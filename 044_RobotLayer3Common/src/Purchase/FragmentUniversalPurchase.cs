/*
 * Shows a purchase popup for one in-game purchase type and lets the player buy it or close it.
 * Create makes the fragment through the private constructor, which chains to the parameterless one
 * so the six reference helpers exist first, and then hands the instance to Node.Load with the
 * scene asset. FillStateInner copies the purchase type's description, count, name, conditions and
 * icon into every widget that the helpers resolve. Paired subscribe and unsubscribe methods wire
 * the button widgets to RemoveFromActivity and OnPurchaseButtonClicked. OnDisappeared releases the
 * purchase subscription and stops the fill-state helper.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Robot.Layer3.Common.Common;
using System;
using Yuzu;

namespace Robot.Layer3.Common.Purchase
{
    public partial class FragmentUniversalPurchase : PopupFragment
	{
		/// <summary>
		/// Scene asset path that Create passes to Node.Load.
		/// </summary>
		private const string AssetPath = "Assets_Fragments/Scenes/FragmentUniversalPurchase";

		#region Stuff

		/// <summary>
		/// Each helper finds widgets by a name relative to this fragment, given in the constructor.
		/// A helper may resolve any number of matches, and FillStateInner and the button methods
		/// act on every one.
		/// </summary>
		private LimeReferenceHelper<INumberAcceptor> prelevelBoosterAmountReferenceHelper;
		private LimeReferenceHelper<ITextAcceptor> prelevelBoosterDescriptionReferenceHelper;
		private LimeReferenceHelper<ITextAcceptor> prelevelBoosterNameReferenceHelper;
		private LimeReferenceHelper<Image> prelevelBoosterImageReferenceHelper;
		private LimeReferenceHelper<Widget> buttonCloseReferenceHelper;
		private LimeReferenceHelper<Widget> buttonPurchaseReferenceHelper;

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на INumberAcceptor количества бустеров.\n\nReference to INumberAcceptor boosters amount.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> PrelevelBoosterAmountReference
		{
			get { return prelevelBoosterAmountReferenceHelper; }
			// The setter merges the deserialized value into the existing helper instead of
			// replacing the field, so the helper keeps the owner and relative path given in the
			// constructor. This needs the field to be non-null, and the constructor guarantees
			// that.
			set { prelevelBoosterAmountReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на ITextAcceptor описания бустера.\n\nReference to ITextAcceptor booster about text.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> PrelevelBoosterDescriptionReference
		{
			get { return prelevelBoosterDescriptionReferenceHelper; }
			set { prelevelBoosterDescriptionReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на ITextAcceptor названия бустера.\n\nReference to ITextAcceptor booster name text.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITextAcceptor> PrelevelBoosterNameReference
		{
			get { return prelevelBoosterNameReferenceHelper; }
			set { prelevelBoosterNameReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на Image изображения бустера.\n\nReference to Image booster image.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Image> PrelevelBoosterImageReference
		{
			get { return prelevelBoosterImageReferenceHelper; }
			set { prelevelBoosterImageReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на Widget кнопки покупки бустера.\n\nReference to Widget button purchase boosters.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> ButtonPurchaseReference
		{
			get { return buttonPurchaseReferenceHelper; }
			set { buttonPurchaseReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на Widget кнопки закрытия фрагмента.\n\nReference to Widget button closed current fragment.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> ButtonCloseReference
		{
			get { return buttonCloseReferenceHelper; }
			set { buttonCloseReferenceHelper.SyncSetWith(value); }
		}

		[Obsolete("For Yuzu only")]
		public FragmentUniversalPurchase(): base()
		{
			// The helpers must exist before any property setter runs, because each setter calls
			// SyncSetWith on its field and would throw NullReferenceException on a null field.
			prelevelBoosterAmountReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
				this, "PrelevelBoosterAmount",
				ReferenceTargetPathTypeEnum.Relative);

			prelevelBoosterDescriptionReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(
				this, "PrelevelBoosterDescription",
				ReferenceTargetPathTypeEnum.Relative);

			prelevelBoosterNameReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(
				this, "PrelevelBoosterName",
				ReferenceTargetPathTypeEnum.Relative);

			prelevelBoosterImageReferenceHelper = new LimeReferenceHelper<Image>(
				this, "PrelevelBoosterImage",
				ReferenceTargetPathTypeEnum.Relative);

			// The close and purchase buttons are found by these node names, so the names here must
			// match the nodes in the scene asset.
			buttonCloseReferenceHelper = new LimeReferenceHelper<Widget>(
				this, "BtnDisagreeSmall",
				ReferenceTargetPathTypeEnum.Relative);

			buttonPurchaseReferenceHelper = new LimeReferenceHelper<Widget>(
				this, "BtnSoftPurchaseItemMiddle",
				ReferenceTargetPathTypeEnum.Relative);

			// CtorPartial runs last, after all helpers exist. Under C# partial-method rules the
			// call does nothing unless another part of this class implements it.
			CtorPartial();
		}
		#endregion Stuff

		private Cyvinix.Core1.Common.Utils.FillStateHelper fillStateHelper;
		private CyvaNex.Common.InGamePurchaseSystem.IInGamePurchaseType purchaseType;
		/// <summary>
		/// May stay null; OnDisappeared unsubscribes it only when it is set.
		/// </summary>
		private IConditionsSubscription purchaseSubscription;

		#region Constructors
		/// <summary>
		/// Chains to the parameterless constructor first, so the helpers are built before
		/// purchaseType is stored.
		/// </summary>
		private FragmentUniversalPurchase(CyvaNex.Common.InGamePurchaseSystem.IInGamePurchaseType purchaseType) : this() => this.purchaseType = purchaseType;
		#endregion Constructors

		#region LifeCycleMembers
		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			// The null-conditional call lets the fragment disappear even if it never subscribed.
			purchaseSubscription?.Unsubscribe();
			fillStateHelper.Stop();
		}

		#endregion LifeCycleMembers
		#region FillingState

		private void FillStateInner(bool animated)
		{
			// Each loop fills one kind of widget from the purchase type. When a helper resolves no
			// instance, that kind of widget is left untouched.
			foreach (var prelevelBoosterDescriptionReference in prelevelBoosterDescriptionReferenceHelper.EnumerateReferencedInstances())
			{
				prelevelBoosterDescriptionReference.Text = purchaseType.Description;
			}

			foreach (var prelevelBoosterAmountReference in prelevelBoosterAmountReferenceHelper.EnumerateReferencedInstances())
			{
                prelevelBoosterAmountReference.Number = purchaseType.LegacyPurchaseCount;
            }

			foreach (var priceReference in prelevelBoosterNameReferenceHelper.EnumerateReferencedInstances())
			{
				priceReference.Text = purchaseType.Name;
			}

			foreach (var purchaseBtn in buttonPurchaseReferenceHelper.EnumerateReferencedInstances())
			{
				// Each purchase button gets its display from the purchase type's conditions rather
				// than from a fixed text.
				purchaseType.PurchaseConditions.ShowFullInfoOfFirstImmediately(purchaseBtn, null);
			}

			foreach (var prelevelBoosterImageReference in prelevelBoosterImageReferenceHelper.EnumerateReferencedInstances())
			{
				// Every referenced image is fitted using the purchase type's normal icon path.
				prelevelBoosterImageReference.FitToImageSize(purchaseType.IconNormalPath);
			}
		}

		#endregion FillingState

		#region Buttons

		/// <summary>
		/// Subscribe and unsubscribe must be called in pairs with the same widget. C# events keep
		/// duplicate handlers, so subscribing twice would run RemoveFromActivity twice on one
		/// click.
		/// </summary>
		private void SubscribeCloseButton(Widget widget)
		{
			widget.Clicked += RemoveFromActivity;
		}

		private void UnsubscribeCloseButton(Widget widget)
		{
			widget.Clicked -= RemoveFromActivity;
		}

		/// <summary>
		/// Same pairing rule as the close button: an extra subscription starts the purchase process
		/// once more per click.
		/// </summary>
		private void SubscribePurchaseButton(Widget widget)
		{
			widget.Clicked += OnPurchaseButtonClicked;
		}

		private void UnsubscribePurchaseButton(Widget widget)
		{
			widget.Clicked -= OnPurchaseButtonClicked;
		}

		private void OnPurchaseButtonClicked()
		{
			// The purchase manager gets a context seeker built around this fragment. The callback
			// closes the fragment only when the first element of the result is true; in every
			// other case the popup stays open.
			InGamePurchaseManager.Instance.TryStartPurchaseProcess(
				purchaseType,
				new DefaultNodesContextSeeker(this),
				result => {
					if (result.Item1) {
						RemoveFromActivity();
					}
				});
		}

		#endregion Buttons

		public static FragmentUniversalPurchase Create(CyvaNex.Common.InGamePurchaseSystem.IInGamePurchaseType purchaseType)
		{
			// purchaseType is stored on the instance before the instance is handed to Node.Load,
			// and Create returns whatever Node.Load gives back.
			var fragment = new FragmentUniversalPurchase(purchaseType);
			var scene = Node.Load<FragmentUniversalPurchase>(AssetPath, fragment, false);
			return scene;
		}
		partial void CtorPartial();
	}
}
