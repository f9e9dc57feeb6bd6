/*
 * Acts as a phased-helper locker whose interface Enabled is true only while an
 * availability-conditions subscription exists and checks true. FillState creates that subscription
 * on demand while the serialized Enabled is set and the owner is in game, and drops it otherwise.
 * Each condition change, and each drop, notifies Changed, which the phased helper listens to in
 * order to re-try auto-continue. fillStateHelper re-runs FillState when the in-game owner changes
 * or the component is animated.
 */
using System;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.InteractivePhased
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip(
		"Нужен для блокирования переключения фаз в InteractivePhase Fragment или InteractivePhasedFrame.\n\n" +
		"Needed to block phase switching in an InteractivePhase Fragment or InteractivePhasedFrame.")]
	public class InteractivePhasedLockerConditionComponent
		: CyvinixComponent<InteractivePhasedLockerConditionComponent>, IInteractivePhasedLocker
	{
		/// <summary>
		/// This is separate from the serialized Enabled property: it is false whenever no
		/// subscription exists, for example while disabled or out of game, so such a locker does
		/// not block.
		/// </summary>
		bool IInteractivePhasedLocker.Enabled => subscription?.Check() ?? false;
		SubscriptionHelper IInteractivePhasedLocker.Changed => subscriptionHelper;

		private readonly SubscriptionHelper subscriptionHelper
			= new BasicSubscriptionHelper(nameof(InteractivePhasedLockerConditionComponent));

		private IConditionsSubscription subscription;

		private bool enabled = true;
		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")]
			set => this.SetAnimatedField(ref enabled, value);
		}

		private AvailabilityConditions availabilityConditions = new AvailabilityConditions();
		[YuzuMember]
		[TangerineStaticProperty]
		public AvailabilityConditions AvailabilityConditions
		{
			get => availabilityConditions;
			[Obsolete("Yuzu Only")]
			set => availabilityConditions = value;
		}

		private readonly FillStateHelper fillStateHelper;

		public InteractivePhasedLockerConditionComponent()
		{
			fillStateHelper = new FillStateHelper(
				true,
				true,
				false,
				FillState);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			fillStateHelper.ModelChanged();
		}

		private void FillState(bool animated)
		{
			if (Enabled && Owner is { } && IsInGamePattern.IsInGame(Owner))
			{
				if (subscription == null)
				{
					AvailabilityConditions.Subscribe(
						out subscription,
						subscriptionHelper.Notify,
						new DefaultNodesContextSeeker(Owner));
				}

				return;
			}

			if (subscription != null)
			{
				subscription.Unsubscribe();
				subscription = null;
				subscriptionHelper.Notify();
			}
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			fillStateHelper?.ModelChanged();
		}
	}
}
