using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.InGameCollectableCards
{
	public partial class InGameCollectableCardsManager
	{
		/// <summary>
		/// The cache follows the stored opened marks and the environment's available types, and is
		/// filled once at once.
		/// </summary>
		private void Initialize()
		{
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), OnModelChanged);
			environment.Changed.Subscribe(ref environmentSubscription, null, cacheFillStateHelper.ModelChangedForSubscription);
			cacheFillStateHelper.Start();
		}
	}
}
