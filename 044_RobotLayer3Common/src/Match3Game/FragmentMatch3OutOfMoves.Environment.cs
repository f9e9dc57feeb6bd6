using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.Match3Game
{
	public partial class FragmentMatch3OutOfMoves
	{
		/// <summary>
		/// Used only through Create; the parameterless constructor builds the reference helpers
		/// first, so the Resetup calls below find them initialized.
		/// </summary>
		private FragmentMatch3OutOfMoves(IEnvironment environment) : this()
		{
			this.environment = environment;
			HitTestTarget = true;
			fillStateHelper = new FillStateHelper(FillStateInner);

			buttonPurchaseReferenceHelper.Resetup(AddButtonPurchaseEvents, RemoveButtonPurchaseEvents, fillStateHelper.ModelChangedForSubscription);
			buttonCloseReferenceHelper.Resetup(AddButtonCloseEvents, RemoveButtonCloseEvents);
			movesPurchaseCountReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// The moves offer is read on each appearance; a change of its purchase conditions refills
		/// the buttons until OnDisappeared drops the subscription.
		/// </summary>
		protected override void OnAppeared()
		{
			base.OnAppeared();
			additionalMovesPurchase = Match3Manager.Instance.GetAdditionalMovesPurchase();
			additionalMovesPurchase.PurchaseConditions.Subscribe(out purchaseSubscription, fillStateHelper.ModelChangedForSubscription, new DefaultNodesContextSeeker(this));
			fillStateHelper.Start();
		}
	}
}
