/*
 * Registers the fragment as a reward consumer with a null Id. Appearance and covering by an active
 * independent front fragment are tracked as separate flags on a FillStateHelper, and OnStart and
 * OnStop are its callbacks. OnStart locks the registration and OnStop frees it. Consumption is
 * ignored, and the fragment never counts as being put in a presenter.
 */
using Cyvinix.Core1.Common.Utils;
using static Cyvinix.Core1.Common.Utils.LockHelper;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Yuzu;

namespace Cyvinix.Core2.Common.RewardSystem
{
	public class RewardsConsumptionFragment: Fragment, IRewardConsumer
	{
		private readonly FillStateHelper<FillStateFlag> fillStateHelper;
		private ILock consumerIdLock;

		IRewardConsumerId IRewardConsumer.Id => null;

		public RewardsConsumptionFragment(int fragmentLayer): base(fragmentLayer)
		{
			fillStateHelper = new FillStateHelper<FillStateFlag>(true, false, null, OnStart, OnStop);
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();

			fillStateHelper.Start(FillStateFlag.Appearance);
		}

		protected override void OnWillDisappear()
		{
			base.OnWillDisappear();

			fillStateHelper.Stop(FillStateFlag.Appearance);
		}

		protected override void OnFragmentsChanged()
		{
			base.OnFragmentsChanged();

			// A null result means no active independent fragment is in front, so the Overlapping
			// condition starts; otherwise it stops.
			if(Context.GetFrontFragment(behaviour: Fragment.BehaviourType.Independent, checkForIsActive: fragment => fragment.IsActive) == null)
				fillStateHelper.Start(FillStateFlag.Overlapping);
			else
				fillStateHelper.Stop(FillStateFlag.Overlapping);
		}

		private void OnStart() => RewardsManager.Instance.ConsumersRegistry.Lock(this, ref consumerIdLock);
		private void OnStop()
		{
			// Clearing the field after Free lets a later OnStart fill it again through Lock.
			consumerIdLock.Free();
			consumerIdLock = null;
		}

		/// <summary>
		/// Consumption has no visible effect here.
		/// </summary>
		void IRewardConsumer.OnConsumed(Reward consumedReward)
		{
		}

		bool IRewardConsumer.IsPutInPresenter(Fragment presenter) => false;

		private enum FillStateFlag
		{
			Appearance,
			Overlapping,
		}
	}
}
