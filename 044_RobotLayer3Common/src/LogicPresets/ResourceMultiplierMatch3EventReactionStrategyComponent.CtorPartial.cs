using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.LogicPresets
{
	public partial class ResourceMultiplierMatch3EventReactionStrategyComponent
	{
		/// <summary>
		/// On start the strategy is looked up from the owner's context, and its Changed refills the
		/// view while started.
		/// </summary>
		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(
				OnFillState,
				onStartState: () => {
					contextualStrategy = new DefaultNodesContextSeeker(Owner).FindContext<ResourceMultiplierMatch3EventReactionStrategy>();
					contextualStrategy?.Changed.Subscribe(ref strategySubscription, null, fillStateHelper.ModelChangedForSubscription);
				},
				onCleanState: OnCleanState
			);
		}
	}
}
