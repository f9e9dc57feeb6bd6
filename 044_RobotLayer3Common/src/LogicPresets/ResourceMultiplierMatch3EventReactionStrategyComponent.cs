/*
 * A component that writes the current Multiplier of a resource-multiplier strategy into every
 * referenced INumberAcceptor on each fill step. Its fill helper runs only while the owner is in
 * game, and OnCleanState drops the strategy and its subscription.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.LogicPresets
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3ResourceMultiplier/")]
	[TangerineTooltip("Компнент, отображающий текущий мультипликатор ресурсов.\n\nComponent that displays the current resource multiplier.")]
	public partial class ResourceMultiplierMatch3EventReactionStrategyComponent : CitronComponent<ResourceMultiplierMatch3EventReactionStrategyComponent>
	{
		private FillStateHelper fillStateHelper;
		private ResourceMultiplierMatch3EventReactionStrategy contextualStrategy;
		private ISubscription strategySubscription;
		private readonly LimeReferenceHelper<INumberAcceptor> multiplierAmountReference;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true) {
				fillStateHelper.Start(null);
			} else {
				fillStateHelper.Stop();
			}
		}

		private void OnFillState(bool animated)
		{
			// Until a strategy is attached the acceptors keep their previous numbers.
			if (contextualStrategy == null) {
				return;
			}
			foreach (var referencedInstance in multiplierAmountReference.EnumerateReferencedInstances()) {
				referencedInstance.Number = contextualStrategy.Multiplier;
			}
		}

		private void OnCleanState()
		{
			contextualStrategy = null;
			strategySubscription?.Unsubscribe();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на INumberAcceptor, который принимает текущее значение мультипликатора.\n\nA reference to an INumberAcceptor that accepts the current multiplier value.")]
		public LimeReferenceHelper<INumberAcceptor> MultiplierAmountReference {
			get => multiplierAmountReference;
			// The setter copies into the existing helper, so the readonly field keeps its owner
			// and name.
			set => multiplierAmountReference.SyncSetWith(value);
		}

		public ResourceMultiplierMatch3EventReactionStrategyComponent()
		{
			// The helper is bound to this component under the name "MultiplierAcceptor".
			multiplierAmountReference = new LimeReferenceHelper<INumberAcceptor>(this, "MultiplierAcceptor");
			CtorPartial();
		}
	}
}
