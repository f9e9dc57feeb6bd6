/*
 * Schedules native device notifications from a description asset and offers a one-off request to
 * turn them on through the reward system. Activate builds the single instance, and Initialize
 * loads the description and subscribes every notification's availability conditions and the shared
 * storage. The start callback subscribes the request index generator, and each of these
 * subscriptions calls fillStateHelper.ModelChanged. OnFillState sorts the notifications that are
 * due into time buckets on the calling thread. A thread-pool job then, under a lock, cancels and
 * re-registers native notifications and returns to the main thread to clear the in-progress flag
 * and raise Changed.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Indexes;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using System;
using System.Collections.Generic;
using System.Threading;
using Yuzu;

namespace CyvaNex.Common.Notifications
{
	public class NotificationManager : IRewardsProvider
	{
		/// <summary>
		/// Raised on the main thread each time a scheduling pass has handed its notifications to
		/// the native service.
		/// </summary>
		public readonly SubscriptionHelper Changed;
		/// <summary>
		/// Set once by Activate and null until then.
		/// </summary>
		public static NotificationManager Instance
		{
			get;
			private set;
		}
		/// <summary>
		/// Three states kept in shared storage: null means the player has not answered the request
		/// yet, which is the only state in which ConsumeReward offers it.
		/// </summary>
		public bool? IsNotificationsEnabled
		{
			get => AsyncStorage2<SharedStorage>.Instance.Get<Storage>().IsNotificationsEnabled;
			private set => AsyncStorage2<SharedStorage>.Change<Storage>(
				(ref Storage storage) =>
				{
					storage.IsNotificationsEnabled = value;
				}, true);
		}
		private readonly string descriptionPath;
		private readonly int rewardSystemPriority;
		private readonly INativeNotificationService nativeNotificationService;
		private readonly FillStateHelper fillStateHelper;
		/// <summary>
		/// Candidates for scheduling, keyed by the notification instances from the description; the
		/// value answers whether each one is available and how long until it fires.
		/// </summary>
		private readonly Dictionary<NotificationType, IConditionsSubscription> subscriptionByNotificationType;
		private readonly List<IConditionsSubscription> periodicNotificationSubscriptions;
		/// <summary>
		/// Rebuilt from scratch by each background pass while notificationsLocker is held.
		/// </summary>
		private readonly List<NotificationType> scheduledNotificationTypes;
		private readonly object notificationsLocker = new object();

		private NotificationManagerDescription description;
		private ISubscription storageSubscription;
		private IIndexGeneratorSubscription indexGeneratorSubscription;
		/// <summary>
		/// Set and cleared only on the main thread, so a new fill waits until the background job
		/// before it has finished.
		/// </summary>
		private bool scheduleProcessInProgress;

		/// <summary>
		/// Null and false both become true and true becomes false; the ModelChanged call triggers a
		/// pass that leaves no buckets when disabled, so the native list is cancelled.
		/// </summary>
		internal void SwitchNotificationsEnability()
		{
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
			{
				if (!storage.IsNotificationsEnabled.HasValue)
				{
					storage.IsNotificationsEnabled = true;
					return;
				}
				storage.IsNotificationsEnabled = storage.IsNotificationsEnabled.HasValue ? !storage.IsNotificationsEnabled.Value : (bool?)null;
			}, true);
			fillStateHelper.ModelChanged();
		}

		/// <summary>
		/// Persisted in shared async storage; Clone gives Change a memberwise copy to edit.
		/// </summary>
		public class Storage : IAsyncStorage2Member
		{
			/// <summary>
			/// Value of the request index generator when the request was last presented.
			/// </summary>
			[YuzuMember]
			public long? LastRequestIndex;
			[YuzuMember]
			public bool? IsNotificationsEnabled;

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (Storage)MemberwiseClone();
			}
		}

		/// <summary>
		/// Marker type; ConsumeReward serves only requests for this type or for no type.
		/// </summary>
		public class NotificationRequestConsumerId : IRewardConsumerId
		{
		}

		private NotificationManager(string descriptionPath, int rewardSystemPriority, INativeNotificationService nativeNotificationService)
		{
			this.descriptionPath = descriptionPath;
			this.nativeNotificationService = nativeNotificationService;
			// OnFillState and OnStartState are the callbacks FillStateHelper runs when the model
			// has changed and when it starts.
			fillStateHelper = new FillStateHelper(false, true, false, OnFillState, OnStartState, null, null);
			subscriptionByNotificationType = new Dictionary<NotificationType, IConditionsSubscription>();
			periodicNotificationSubscriptions = new List<IConditionsSubscription>();
			scheduledNotificationTypes = new List<NotificationType>();
			Changed = new BasicSubscriptionHelper("NotificationManager", 64);
			this.rewardSystemPriority = rewardSystemPriority;
		}

		/// <summary>
		/// The description must load before its conditions are subscribed, and Start runs last so
		/// that every subscription exists before the first fill.
		/// </summary>
		private void Initialize()
		{
			description = Node.Load<NotificationManagerDescription>(descriptionPath);
			IConditionsSubscription subscription = null;

			foreach (var notification in description.Notifications)
			{
				// The moving time condition is set before the subscription is made, so the first
				// check already sees it.
				if (notification is PeriodicNotificationType2 periodicNotification)
				{
					periodicNotification.UpdateTime();
				}
				notification.AvailabilityConditions.Subscribe(out subscription, () => fillStateHelper.ModelChanged());
				// Throws if the same notification instance appears twice in the description list.
				subscriptionByNotificationType.Add(notification, subscription);
			}
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);

			AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref storageSubscription, null, types =>
				fillStateHelper.ModelChanged());

			fillStateHelper.Start();
		}

		/// <summary>
		/// Recording the current index makes ConsumeReward stop offering the request until the
		/// generator moves to a new index.
		/// </summary>
		private void OnNotificationRequestPresented()
		{
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.LastRequestIndex = indexGeneratorSubscription.GetIndex(), true);
			fillStateHelper.ModelChanged();
		}

		private void OnStartState()
		{
			description.RequestIndexGenerator.Subscribe(out indexGeneratorSubscription, () => fillStateHelper.ModelChanged());
		}

		private void OnFillState(bool animated)
		{
			// While a scheduling pass is still running, the refill is retried on the main thread's
			// next update until the flag clears.
			if (scheduleProcessInProgress)
			{
				Application.InvokeOnNextUpdate(() =>
				{
					OnFillState(animated);
				});
			}
			else
			{
				scheduleProcessInProgress = true;
				var notificationsByIndex = new Dictionary<int, List<NotificationType>>();
				var leftTypeByNotification = new Dictionary<NotificationType, TimeSpan>();
				// When notifications are disabled or undecided the buckets stay empty, so the
				// background job only cancels.
				if (IsNotificationsEnabled == true)
				{
					foreach (var notificationType in subscriptionByNotificationType.Keys)
					{
						var notificationSubscription = subscriptionByNotificationType[notificationType];
						// Notifications that are available but report no remaining time are never
						// scheduled.
						if (notificationSubscription.Check(out var leftTime, out var index) && leftTime.HasValue)
						{
							// Drops anything a whole day or more away: 23h59m is kept, 1d2h (Days
							// = 1) is skipped.
							if (notificationType.OneDayCheck)
							{
								if (leftTime.Value.Days > 0)
								{
									continue;
								}
							}
							// The default of -1 turns this limit off; with 3600, a notification 2
							// hours away is skipped.
							if (notificationType.SkipAfterSeconds > 0)
							{
								if(leftTime.Value.TotalSeconds > notificationType.SkipAfterSeconds)
								{
									continue;
								}
							}
							// Bucket number, for example period 3600 and 9000 seconds left give
							// bucket 2.
							int timeIndex = (int)(leftTime.Value.TotalSeconds / description.NotificationsPeriodInSeconds);
							if (!notificationsByIndex.ContainsKey(timeIndex))
							{
								notificationsByIndex.Add(timeIndex, new List<NotificationType>());
							}
							notificationsByIndex[timeIndex].Add(notificationType);
							leftTypeByNotification.Add(notificationType, leftTime.Value);
						}
					}
				}

				// The job reads only the two dictionaries built above, which nothing else touches
				// after this point.
				ThreadPool.QueueUserWorkItem(o =>
				{
					lock (notificationsLocker)
					{
						nativeNotificationService.CancelAllNotifications();
						scheduledNotificationTypes.Clear();
						foreach (var list in notificationsByIndex.Values)
						{
							// Ascending order, so lower Priority, then lower SubPriority, wins the
							// limited slots of a bucket.
							list.Sort((lhs, rhs) =>
							{
								if (lhs.Priority != rhs.Priority)
								{
									return lhs.Priority.CompareTo(rhs.Priority);
								}
								return lhs.SubPriority.CompareTo(rhs.SubPriority);
							});
							int numberOfRegisteredNotifications = 0;
							foreach (var notificationType in list)
							{
								// With a cap of 2 and sorted [A, B, P, C, Q], where P and Q are
								// PeriodicNotificationType2, A, B and P register, C stops the loop
								// and Q is dropped.
								if(numberOfRegisteredNotifications >= description.NotificationsPerPeriod && !(notificationType is PeriodicNotificationType2))
								{
									break;
								}
								// The position in the description list serves as the native
								// identifier; GetLeftNotificationTime returns null, so the time
								// measured during the fill is used.
								nativeNotificationService.RegisterNotification(notificationType, description.Notifications.IndexOf(notificationType), GetLeftNotificationTime(notificationType) ?? leftTypeByNotification[notificationType]);
								scheduledNotificationTypes.Add(notificationType);
								numberOfRegisteredNotifications++;
							}
						}
						nativeNotificationService.ScheduleAllNotification();

						// The flag is cleared on the main thread before Changed is raised, so
						// listeners may start another pass at once.
						ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
						{
							scheduleProcessInProgress = false;
							Changed.Notify();
						});
					}
				});
			}
		}

		/// <summary>
		/// Returning null makes the caller fall back to the remaining time measured in OnFillState.
		/// </summary>
		private TimeSpan? GetLeftNotificationTime(NotificationType type)
		{
			return null;
		}

		/// <summary>
		/// With LastRequestIndex 3 and a current index of 4 the request is offered; once it is
		/// applied, LastRequestIndex becomes 4 and null is returned until the index moves.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(NotificationRequestConsumerId))
			{
				return null;
			}
			var storage = AsyncStorage2<SharedStorage>.Instance.Get<Storage>();
			var currentIndex = indexGeneratorSubscription.GetIndex();
			if (!storage.IsNotificationsEnabled.HasValue
				&& currentIndex != null
				&& currentIndex != storage.LastRequestIndex)
			{
				return new NotificationRequestRewardImpl(this);
			}
			return null;
		}

		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			return null;
		}

		/// <summary>
		/// Shows the request fragment, and once applied it records the presentation.
		/// </summary>
		public class NotificationRequestRewardImpl : Reward
		{
			private readonly NotificationManager manager;

			public NotificationRequestRewardImpl(NotificationManager manager) : base(null)
			{
				this.manager = manager;
			}

			protected override void OnApplied()
			{
				manager.OnNotificationRequestPresented();
			}

			/// <summary>
			/// Loads the fragment synchronously from the path in the description.
			/// </summary>
			public override Fragment CreatePresenter()
			{
				return AssetsManager.Instance.GetSimpleSync<Fragment>(manager.description.NotificationRequestFragmentPath,
					AssetsManager.PreloadAssetsType.None).Value;
			}
		}

		/// <summary>
		/// Reward item with an empty fill and apply that is identified only by its marker id and
		/// never merges.
		/// </summary>
		public class NotificationsRequestRewardItem : IRewardItem, IListEntity
		{
			string IListEntity.EntityId => null;

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => IListEntity.AfterType.None;

			string IRewardItem.GetModeMarkerId()
			{
				return "NotificationsRequestReward";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
			}

			void IRewardItem.Apply()
			{

			}

			IRewardItem IRewardItem.BuildForApplying()
			{
				return this;
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				return false;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// Throws on a second call; the instance is assigned before Initialize runs, so callbacks
		/// fired during initialization can already reach Instance.
		/// </summary>
		public static void Activate(string descriptionPath, int rewardSystemPriority, INativeNotificationService nativeNotificationService)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("NotificationManager already activated");
			}
			Instance = new NotificationManager(descriptionPath, rewardSystemPriority, nativeNotificationService);
			Instance.Initialize();
		}
	}
}
