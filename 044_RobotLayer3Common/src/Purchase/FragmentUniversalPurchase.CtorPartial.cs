using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.Purchase
{
	public partial class FragmentUniversalPurchase
	{
		/// <summary>
		/// The buttons get their click handlers while referenced; newly found references fill again.
		/// </summary>
		partial void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(FillStateInner);
			buttonCloseReferenceHelper.Resetup(SubscribeCloseButton, UnsubscribeCloseButton);
			buttonPurchaseReferenceHelper.Resetup(SubscribePurchaseButton, UnsubscribePurchaseButton, fillStateHelper.ModelChangedForSubscription);
			prelevelBoosterAmountReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			prelevelBoosterDescriptionReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			prelevelBoosterNameReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			prelevelBoosterImageReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// A change of the purchase conditions refills the window until OnDisappeared drops the
		/// subscription.
		/// </summary>
		protected override void OnAppeared()
		{
			base.OnAppeared();
			purchaseType.PurchaseConditions.Subscribe(out purchaseSubscription, fillStateHelper.ModelChangedForSubscription, new DefaultNodesContextSeeker(this));
			fillStateHelper.Start();
		}
	}
}
