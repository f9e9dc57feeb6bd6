using System;
using CyvaNex.Common.Authorization;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Identification
{
	public partial class LocalUserIdManager
	{
		/// <summary>
		/// What the game hands in on activation; the manager asks nothing of it yet.
		/// </summary>
		public interface IEnvironment
		{
		}

		/// <summary>
		/// Follows the authorization state and the stored record, and fills once at once.
		/// </summary>
		private void Initialize()
		{
			AuthorizationManager.Instance.Changed.Subscribe(ref subscription, null, fillStateHelper.ModelChangedForSubscription);
			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), OnStorageChanged);
			fillStateHelper.Start();
		}
	}
}
