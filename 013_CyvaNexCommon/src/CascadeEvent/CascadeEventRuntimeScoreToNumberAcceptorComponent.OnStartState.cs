using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.CascadeEvent
{
	public partial class CascadeEventRuntimeScoreToNumberAcceptorComponent
	{
		/// <summary>
		/// The session is the one the owner's context holds, such as the running Match3 game;
		/// each of its score changes fills again.
		/// </summary>
		private void OnStartState()
		{
			sessionItem = new DefaultNodesContextSeeker(Owner).FindContext<CascadeEventManager.RuntimeSessionItem>();
			sessionItem?.Changed.Subscribe(ref runtimeSessionSubscription, null, fillStateHelper.ModelChangedForSubscription);
		}
	}
}
