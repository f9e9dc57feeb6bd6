using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.Match3Game;

namespace Robot.Layer3.Common.Match3Meta
{
	public partial class Match3GameRewardComponent
	{
		/// <summary>
		/// On start the game provider is looked up from the owner's context; a change of its reward
		/// values refills the presenters while started.
		/// </summary>
		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(
				FillRewards,
				onStartState: () =>
				{
					gameProvider = new DefaultNodesContextSeeker(Owner).FindContext<Match3GameProvider>();
					gameProvider?.RewardValuesChanged.Subscribe(ref gameProviderSubscription, null, fillStateHelper.ModelChangedForSubscription);
				},
				onCleanState: OnCleanState
			);
		}
	}
}
