using System;
using System.Collections.Generic;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;

namespace Robot.Layer3.Common.Tutorials
{
	public partial class TutorialsManager
	{
		/// <summary>
		/// A tutorial becomes active through the rewards queue, so it never shows over another
		/// reward screen. Returns true only for the tutorial that is active now; a suggested one
		/// waits until a tutorials consumer takes it, and StateChanged then lets its widget retry.
		/// </summary>
		public bool SetActiveTutorial(TutorialType tutorial)
		{
			if (activeTutorial != null) {
				return ReferenceEquals(activeTutorial, tutorial);
			}

			if (!ReferenceEquals(suggestedForRewardTutorial, tutorial)) {
				suggestedForRewardTutorial = tutorial;
				RewardsManager.Instance.ForceUpdate(false);
			}

			return ReferenceEquals(activeTutorial, tutorial);
		}

		/// <summary>
		/// Hands the suggested tutorial only to tutorials consumers. Its presenter is an empty
		/// fragment that holds the rewards queue until ClearActiveTutorial removes it.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (rewardConsumerIdType != typeof(TutorialsConsumerId) || suggestedForRewardTutorial == null || activeTutorial != null) {
				return null;
			}

			activeTutorial = suggestedForRewardTutorial;
			suggestedForRewardTutorial = null;
			activeRewardHolderPresenter = new Fragment();
			StateChanged?.Invoke();
			return new InnerReward(activeRewardHolderPresenter);
		}
	}
}
