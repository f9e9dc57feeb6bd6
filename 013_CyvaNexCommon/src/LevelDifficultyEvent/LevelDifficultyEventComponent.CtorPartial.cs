using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	public partial class LevelDifficultyEventComponent
	{
		/// <summary>
		/// On start the nearest ILevelDifficultyMetaProvider above the owner is found, and its
		/// meta changes refill the rewards.
		/// </summary>
		private void CtorPartial()
		{
			this.fillStateHelper = new FillStateHelper(this.FillStateInner, onStartState: this.OnStateStart, onCleanState: this.OnStateClean);
		}

		private void OnStateStart()
		{
			this.levelDifficultyMetaProvider = new DefaultNodesContextSeeker(this.Owner).FindContext<ILevelDifficultyMetaProvider>();
			this.levelDifficultyMetaProvider?.MetaChanged.Subscribe(ref this.metaSubscription, null, this.fillStateHelper.ModelChangedForSubscription);
		}
	}
}
