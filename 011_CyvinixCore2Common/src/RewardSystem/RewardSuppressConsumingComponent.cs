/*
 * Holds RewardsManager's consuming-suppress lock while the component is enabled and its owner is
 * in the game, and releases it otherwise. OnBuilt builds the suppress key from AllowedConsumers
 * and starts the fill-state helper. Owner changes and animation only notify the helper, and
 * FillState then brings the lock in line with the current state.
 */
namespace Cyvinix.Core2.Common.RewardSystem
{
	using System;
	using System.Collections.Generic;

	using Yuzu;

	using Lime;

using Cyvinix.Core1.Common.CitronLifeCycle;
	using Cyvinix.Core1.Common.CyvinixLifeCycle;
	using Cyvinix.Core1.Common.Utils;

	[TangerineRegisterComponent]
	[TangerineMenuPath("Reward System/")]
	[TangerineTooltip(
		"Нужен для того чтоб сказать системе что потребление Reward заблочено.\n\n"
		+ "It is needed in order to tell the system that the Reward consumption is blocked."
	)]
	public class RewardSuppressConsumingComponent : CyvinixComponent<RewardSuppressConsumingComponent>
	{
		readonly FillStateHelper fillStateHelper;
		LockHelper.ILock suppressLock;
		RewardsManager.SuppressKeyWithAllowedConsumers suppressKeyWithAllowedConsumers;

		public RewardSuppressConsumingComponent()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			// Only the runtime type of each allowed consumer goes into the key, and the key is
			// built once here, so later edits to AllowedConsumers do not change it.
			List<Type> allowedConsumerTypes = new List<Type>();
			foreach (IRewardConsumerId allowedConsumer in AllowedConsumers)
			{
				allowedConsumerTypes.Add(allowedConsumer.GetType());
			}
			suppressKeyWithAllowedConsumers = new RewardsManager.SuppressKeyWithAllowedConsumers(allowedConsumerTypes);

			fillStateHelper.Start();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			fillStateHelper.ModelChanged();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			fillStateHelper.ModelChanged();
		}

		void FillState(bool animated)
		{
			if (Enabled && Owner != null && Owner.IsInGame())
			{
				// The null check keeps at most one lock per component; each acquire or release is
				// followed by ForceUpdate with batching off.
				if (suppressLock == null)
				{
					RewardsManager.Instance.ConsumingSuppressLock.Lock(suppressKeyWithAllowedConsumers, ref suppressLock);
					RewardsManager.Instance.ForceUpdate(batched: false);
				}
			}
			else
			{
				if (suppressLock != null)
				{
					suppressLock.Free();
					suppressLock = null;
					RewardsManager.Instance.ForceUpdate(batched: false);
				}
			}
		}

		bool enabled = true;
		[YuzuMember]
		public bool Enabled
		{
			get { return enabled; }
			[Obsolete("Yuzu Only")] set { SetAnimatedField(ref enabled, value); }
		}

		List<IRewardConsumerId> allowedConsumers = new List<IRewardConsumerId>();
		[YuzuMember]
		[TangerineStaticProperty]
		public List<IRewardConsumerId> AllowedConsumers
		{
			get { return allowedConsumers; }
			[Obsolete("Yuzu Only")] set { allowedConsumers = value; }
		}
	}
}
