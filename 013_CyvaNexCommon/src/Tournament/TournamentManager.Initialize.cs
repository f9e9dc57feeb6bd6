using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using Lime;
using AsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace CyvaNex.Common.Tournament
{
	public partial class TournamentManager
	{
		/// <summary>
		/// One service is made for each tournament type of the description; a change in a service,
		/// in the stored progress or in the score transition fills the state again.
		/// </summary>
		private void Initialize()
		{
			description = Node.Load<TournamentEventDescription>(environment.GetTournamentEventDescriptionPath());
			foreach (var type in description.TournamentTypes) {
				var service = serviceFactory(type.Id);
				var subscription = new ValueHolderClass<ISubscription>();
				servicesMap.Add(type, service);
				servicesSubscriptionMap.Add(type, subscription);
				service.Changed.Subscribe(ref subscription.Value, null, fillStateHelper.ModelChangedForSubscription);
			}
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			AsyncStorage.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), HandleModelChanged);
			commonTransitionSubscription = TransitionalNumberManager.Instance.Subscribe(CommonScoresTransition, fillStateHelper.ModelChangedForSubscription);
			fillStateHelper.Start();
		}
	}
}
