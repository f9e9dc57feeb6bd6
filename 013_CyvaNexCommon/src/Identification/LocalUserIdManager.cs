/*
 * Keeps the app's user ids in step with authorization. SharedStorage holds a shared id and the
 * packed data of the bound account; LocalEncryptedStorage holds a separate local id. FillState,
 * run through FillStateHelper, binds the anonymous shared id to the first account that signs in.
 * It issues fresh GUIDs on sign-out or when a different account signs in. The getters read storage
 * on each call, so they return the latest values.
 */
using System;
using Yuzu;
using CyvaNex.Common.Authorization;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Identification
{
	public partial class LocalUserIdManager
	{
		/// <summary>
		/// Persisted shared record; a fresh instance starts with a random shared id and no bound
		/// account.
		/// </summary>
		class Storage: IAsyncStorage2Member
		{
			[YuzuMember]
			public string SharedUserId;

			[YuzuMember]
			public string UserIdForAuthString;

			public Storage()
			{
				SharedUserId = (Guid.NewGuid()).ToString();
				UserIdForAuthString = null;
			}

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				// A shallow copy is enough because both fields are immutable strings.
				return (Storage)MemberwiseClone();
			}
		}

		class LocalStorage: IAsyncStorage2Member
		{
			[YuzuMember]
			public string LocalUserId;

			public LocalStorage()
			{
				LocalUserId = (Guid.NewGuid()).ToString();
			}

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (LocalStorage)MemberwiseClone();
			}
		}

		public readonly SubscriptionHelper Changed;

		private readonly IEnvironment environment;
		private readonly FillStateHelper fillStateHelper;
		private ISubscription subscription;
		private ISubscription storageSubscription;

		public static LocalUserIdManager Instance { get; private set; }
		/// <summary>
		/// Read from encrypted local storage on each access, so the value changes once FillState
		/// regenerates it.
		/// </summary>
		public string LocalUserId => AsyncStorage2<LocalEncryptedStorage>.Instance.Get<LocalStorage>().LocalUserId;

		private LocalUserIdManager(IEnvironment environment)
		{
			this.environment = environment;
			Changed = new BasicSubscriptionHelper(nameof(LocalUserIdManager));
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		public string GetSharedUserId(SharedStorage customStorage = null)
		{
			return (customStorage ?? AsyncStorage2<SharedStorage>.Instance).Get<Storage>().SharedUserId;
		}

		public string GetStableUserId(SharedStorage customStorage = null)
		{
			Storage storage = (customStorage ?? AsyncStorage2<SharedStorage>.Instance).Get<Storage>();
			// Before any sign-in this returns the random shared GUID; after the first sign-in it
			// returns that account's packed data.
			return storage.UserIdForAuthString ?? storage.SharedUserId;
		}

		public string GetPrimaryUserId(SharedStorage customStorage = null)
		{
			Storage storage = (customStorage ?? AsyncStorage2<SharedStorage>.Instance).Get<Storage>();
			return storage.UserIdForAuthString;
		}

		public System.Collections.Generic.IEnumerable<string> GetSecondaryUserIds(SharedStorage customStorage = null)
		{
			foreach (AuthAccount account in AuthorizationManager.Instance.SecondaryUserAccounts)
			{
				// Deferred: the accounts are read when the caller enumerates, and the shared id
				// comes last.
				yield return account.GetStablePackedData();
			}

			yield return GetSharedUserId(customStorage);
		}

		private void FillState(bool animated)
		{
			switch (AuthorizationManager.Instance.State)
			{
				case AuthorizationManager.StateType.Unauthorized:
					// Ids are regenerated only if an account had been bound, so repeated
					// Unauthorized passes keep the same anonymous ids.
					if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().UserIdForAuthString != null)
					{
						AsyncStorage2<SharedStorage>.Change<Storage>(delegate(ref Storage storage)
						{
							storage.SharedUserId = (Guid.NewGuid()).ToString();
							storage.UserIdForAuthString = null;
						});
						AsyncStorage2<LocalEncryptedStorage>.Change<LocalStorage>(delegate(ref LocalStorage storage)
						{
							storage.LocalUserId = (Guid.NewGuid()).ToString();
						});
					}

					break;
				case AuthorizationManager.StateType.Authorized:
					string authString = AuthorizationManager.Instance.UserAccount.GetStablePackedData();
					// The first sign-in keeps the existing shared and local ids, so the anonymous
					// identity carries over to the account.
					if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().UserIdForAuthString == null)
					{
						AsyncStorage2<SharedStorage>.Change<Storage>(
							delegate(ref Storage storage)
							{
								storage.UserIdForAuthString = authString;
							});
					}
					else if (!string.Equals(AsyncStorage2<SharedStorage>.Instance.Get<Storage>().UserIdForAuthString, authString))
					{
						// A different account replaces both ids, keeping the two accounts'
						// identities apart; the same account changes nothing.
						AsyncStorage2<SharedStorage>.Change<Storage>(delegate(ref Storage storage)
						{
							storage.SharedUserId = (Guid.NewGuid()).ToString();
							storage.UserIdForAuthString = authString;
						});
						AsyncStorage2<LocalEncryptedStorage>.Change<LocalStorage>(delegate(ref LocalStorage storage)
						{
							storage.LocalUserId = (Guid.NewGuid()).ToString();
						});
					}

					break;
			}

			// Notifies on every pass, including for other states and for passes that change
			// nothing.
			Changed.Notify();
		}

		public static void Activate(IEnvironment environment)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException($"{nameof(LocalUserIdManager)} already activated");
			}

			Instance = new LocalUserIdManager(environment);
			Instance.Initialize();
		}

		private void OnStorageChanged(Type type)
		{
			fillStateHelper.ModelChanged(null, false);
		}
	}
}
