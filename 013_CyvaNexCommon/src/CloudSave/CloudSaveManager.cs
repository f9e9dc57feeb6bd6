/*
 * Keeps the shared game save in sync with a cloud service: local data changes trigger an upload,
 * or a download once the server validation interval has passed. Each downloaded save is compared
 * with the local one by AutoResolve, which either applies it, uploads local data over it, or parks
 * it in ServerSave as an unresolved conflict. While ServerSave is set, uploads and change handling
 * stop. The manager also acts as a rewards provider that yields a conflict window reward until the
 * player calls ResolveConflictToLocal or ResolveConflictToServer. A single instance is created
 * through Activate.
 */
using System;
using System.Collections.Generic;
using Yuzu;
using Lime;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.Fragments;
using Cyvinix.Core1.Common.Extensions;
using CyvaNex.Common.Identification;

namespace CyvaNex.Common.CloudSave
{
	public class CloudSaveManager : IRewardsProvider
	{
		public static CloudSaveManager Instance { get; private set; }
		
		public readonly SubscriptionHelper Changed = new BasicSubscriptionHelper(nameof(CloudSaveManager));
		
		public SharedStorage ServerSave { get; private set; }
		/// <summary>
		/// Clone of the shared storage taken at the start of the last successful upload; cleared
		/// when the service reports a remote change.
		/// </summary>
		public SharedStorage LastUploadedSave { get; private set; }

		private readonly ICloudSaveEnvironment environment;
		private readonly ICloudSaveService cloudSaveService;
		private readonly int rewardSystemPriority;
		private readonly IEventsConsumer eventsConsumer;
		private ISubscription dataChangedSubscription;
		private ISubscription saveDownloadedSubscription;
		private ISubscription remoteSaveChangedSubscription;

		public interface IEventsConsumer
		{
			void OnSaveConflictToLocalResolving(SharedStorage localStorage, SharedStorage serverStorage);
			void OnSaveConflictToServerResolving(SharedStorage localStorage, SharedStorage serverStorage);
			void OnSaveConflictToServerResolved(SharedStorage localStorage, SharedStorage serverStorage);
		}

		class RewardImpl : Reward
		{
			private readonly ICloudSaveEnvironment environment;
			public RewardImpl(ICloudSaveEnvironment environment) : base(null)
			{
				this.environment = environment;
			}
			
			public override Cyvinix.Core2.Common.ActivitiesSystem.Fragment CreatePresenter() =>
				environment.ResolveSaveConflictWindowInfo.Item1.LoadOrDefault<Cyvinix.Core2.Common.ActivitiesSystem.Fragment>(() => new InteractivePhasedFragment(environment.ResolveSaveConflictWindowInfo.Item2));
			
			/// <summary>
			/// Nothing is applied here; the conflict is settled only through the public resolve
			/// methods.
			/// </summary>
			protected override void OnApplied()
			{ }
		}

		public class CloudSaveConsumerId : IRewardConsumerId { }

		class LocalPartStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public DateTimeOffset LastSentChangeDate { get; set; }
			[YuzuMember]
			public DateTimeOffset LastServerSaveValidateDate { get; set; }
			
			void IAsyncStorage2Member.OnChanged()
			{ }

			IAsyncStorage2Member IAsyncStorage2Member.Clone() => (LocalPartStorage)MemberwiseClone();
		}
		
		class SharedPartStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public string DeviceId { get; set; }
			
			void IAsyncStorage2Member.OnChanged()
			{ }

			IAsyncStorage2Member IAsyncStorage2Member.Clone() => (SharedPartStorage)MemberwiseClone();
		}
		
		protected enum ResolveConflictState
		{
			Unresolved,
			Local,
			Server
		}
		
		private CloudSaveManager(ICloudSaveEnvironment environment, ICloudSaveService cloudSaveService, int rewardSystemPriority, IEventsConsumer eventsConsumer)
		{
			this.environment = environment;
			this.cloudSaveService = cloudSaveService;
			this.rewardSystemPriority = rewardSystemPriority;
			this.eventsConsumer = eventsConsumer;
		}
		
		private void Initialize()
		{
			// Must run first: the service is attached before subscriptions are made and the first
			// DownloadSave is requested.
			cloudSaveService.OnAttached();
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			SharedStorage.Instance.DataChanged.Subscribe(ref dataChangedSubscription, null, _ => DataChanged());
			cloudSaveService.Changed.Subscribe(ref saveDownloadedSubscription, null, CheckDontloadedSave);
			cloudSaveService.RemoteSaveChanged.Subscribe(ref remoteSaveChangedSubscription, null, () =>
			{
				// Forgets the last uploaded copy because the remote save no longer matches it,
				// then fetches the new one.
				LastUploadedSave = null;
				DownloadSave();
			});
			DownloadSave();
		}

		private void DataChanged()
		{
			// A pending conflict blocks both download and upload until the player resolves it.
			if(ServerSave != null)
				return;

			if(NeedValidateServerSave())
			{
				DownloadSave();
			} else
			{
				UploadSave();
			}
			
		}

		private bool NeedValidateServerSave()
		{
			// Elapsed time since the last downloaded save was checked; a default date makes this
			// very large, so the first change after install triggers a download.
			var serverSaveValidateInterval = DateTimeOffset.UtcNow - LocalEncryptedStorage.Instance.Get<LocalPartStorage>().LastServerSaveValidateDate;
			
			return serverSaveValidateInterval > environment.ServerSaveValidateInterval;
		}

		private void CheckDontloadedSave()
		{
			var downloadedSave = cloudSaveService.ConsumeServerProgress();

			if(downloadedSave == null)
				return;
			
			// Recorded before resolving so NeedValidateServerSave waits a full interval before the
			// next download.
			LocalEncryptedStorage.Change<LocalPartStorage>((ref LocalPartStorage member) => member.LastServerSaveValidateDate = DateTimeOffset.UtcNow, true);
			var resolveResult = AutoResolve(SharedStorage.Instance, downloadedSave);
			
			Cyvinix.Core1.Common.Log.Instance.Info($"{nameof(CloudSaveManager)}: Save conflict automatic resolve result {resolveResult}");

			if(resolveResult == ResolveConflictState.Server)
				ApplySave(downloadedSave);
			else if(resolveResult == ResolveConflictState.Unresolved)
				ServerSave = downloadedSave;
			else
				UploadSave();
		}
		
		private void ApplySave(SharedStorage save)
		{
			// Skips Replace when the save is already the live storage instance.
			if(save != SharedStorage.Instance)
				SharedStorage.Instance.Replace(save);
		}
		
		public void ResolveConflictToLocal()
		{
			// Called even when ServerSave is null, so the consumer must accept a null server
			// storage.
			eventsConsumer?.OnSaveConflictToLocalResolving(SharedStorage.Instance, ServerSave);
			ServerSave = null;
			UploadSave();
		}

		public void ResolveConflictToServer()
		{
			if(ServerSave != null)
			{
				eventsConsumer?.OnSaveConflictToServerResolving(SharedStorage.Instance, ServerSave);
				ApplySave(ServerSave);
				eventsConsumer?.OnSaveConflictToServerResolved(SharedStorage.Instance, ServerSave);
			}
			// Cleared even when no conflict was pending, and the upload that follows then runs
			// normally.
			ServerSave = null;
			UploadSave();
		}

		public void ProcessCurrentSharedStorageBeforeSend()
		{
			// Stamps the local user id into the shared storage, which AutoResolve later reads to
			// recognise saves sent from this user.
			SharedStorage.Change<SharedPartStorage>((ref SharedPartStorage storage) => storage.DeviceId = LocalUserIdManager.Instance.LocalUserId, false);
		}

		private ResolveConflictState AutoResolve(SharedStorage local, SharedStorage server)
		{
			if(server == null)
				return ResolveConflictState.Local;
			
			var serverDeviceId = server.Get<SharedPartStorage>().DeviceId;
			// A save with no device id, or one sent by this user, is treated as not conflicting
			// and local data wins.
			if(Equals(serverDeviceId, null) || Equals(serverDeviceId, LocalUserIdManager.Instance.LocalUserId))
				return ResolveConflictState.Local;
			
			var lastSentChangeDate = LocalEncryptedStorage.Instance.Get<LocalPartStorage>().LastSentChangeDate;
			// Example: if the last upload was at change date T and the server save is still dated
			// T, the server holds nothing newer, so local wins; if instead local is still at T,
			// only the server changed and it is applied; if both moved past T, the conflict is
			// left to the player.
			if(server.ChangeDate == lastSentChangeDate)
				return ResolveConflictState.Local;
			if(local.ChangeDate == lastSentChangeDate)
				return ResolveConflictState.Server;

			return ResolveConflictState.Unresolved;
		}

		private void UploadSave()
		{
			if(ServerSave != null)
				return;
			
			// Starts as the current change date and is overwritten by the pre-send callback, since
			// stamping the device id changes the storage again.
			var lastSentChangeDate = SharedStorage.Instance.ChangeDate;
			// Taken before the device id is stamped, so LastUploadedSave reflects the data as it
			// was when the upload started.
			var clone = SharedStorage.Instance.Clone();
			cloudSaveService.UploadSave(
				SharedStorage.Instance,
				() => {
					SharedStorage.Change<SharedPartStorage>((ref SharedPartStorage _) => {
						ProcessCurrentSharedStorageBeforeSend();
						lastSentChangeDate = SharedStorage.Instance.ChangeDate;
					}, false);
				},
				() => {
					LastUploadedSave = clone;
					// Saved only after a successful upload, so AutoResolve compares against what
					// the server actually accepted.
					LocalEncryptedStorage.Change<LocalPartStorage>((ref LocalPartStorage storage) => storage.LastSentChangeDate = lastSentChangeDate, true);
					Changed.Notify();
				});

			Cyvinix.Core1.Common.Log.Instance.Debug("Cloud save: Upload save");
		}

		private void DownloadSave()
		{
			cloudSaveService.DownloadSave();
		}

		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			// A null consumer id type means any consumer, so this provider answers both null and
			// its own type.
			if(!Equals(rewardConsumerIdType, null) && !Equals(rewardConsumerIdType, typeof(CloudSaveConsumerId)))
				return null;
			
			return ServerSave != null ? new RewardImpl(environment) : null;
		}

		/// <summary>
		/// Never offers a reward alongside another active one.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward) => null;

		public static void Activate(ICloudSaveEnvironment environment, ICloudSaveService cloudSaveService, int rewardSystemPriority, IEventsConsumer eventsConsumer)
		{
			if(Instance != null)
				throw new InvalidOperationException("CloudSaveManager already activated");

			// Instance is set before Initialize so handlers triggered during initialization can
			// reach it.
			Instance = new CloudSaveManager(environment, cloudSaveService, rewardSystemPriority, eventsConsumer);
			Instance.Initialize();
		}
	}
}
