/*
 * Loads a description asset of reward events and keeps a cached list of events that are ready to
 * claim. The list is rebuilt by FillStateInner whenever an event's conditions, the shared Storage
 * member or the session signals a change through the fill-state helper. Claimed and guaranteed
 * event ids persist in the Storage member of SharedStorage. As a rewards provider, it hands out
 * RewardImpl objects for ready events, and applying one claims its event. Activate must run once;
 * it creates the singleton and calls Initialize, which starts the helper only after every
 * subscription and the provider registration are in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.SessionsManagement;
using Lime;
using Yuzu;
using Log = Cyvinix.Core1.Common.Log;

namespace CyvaNex.Common.ConditionalRewardEvent
{
	public class ConditionalRewardEventManager : IRewardsProvider
	{
		/// <summary>
		/// Set only by Activate and null until then, so callers such as the state provider need
		/// Activate to have run first.
		/// </summary>
		public static ConditionalRewardEventManager Instance { get; private set; }

		/// <summary>
		/// Notified with the ids of events that entered or left the Ready set; subscribers can
		/// filter by an event id key, as the state provider does.
		/// </summary>
		public readonly SubscriptionHelper<string> EventChanged;

		private readonly string descriptionPath;
		private readonly int rewardSystemPriority;
		/// <summary>
		/// Rebuilt from scratch on each fill; GetItem and ConsumeReward read it, so they reflect
		/// the last fill rather than live condition checks.
		/// </summary>
		private readonly List<ConditionalRewardEventType> cachedReadyToClaimEventTypes;
		/// <summary>
		/// Filled during a state fill with events that entered or left the Ready set, and drained
		/// into EventChanged at the end of that fill.
		/// </summary>
		private readonly HashSet<ConditionalRewardEventType> changedEventsAccumulator;
		private readonly FillStateHelper fillStateHelper;

		private ConditionalRewardEventDescription description;
		private Dictionary<string, ConditionalRewardEventType> eventTypeByIdMap;
		/// <summary>
		/// Every event gets a key even when it has no conditions of that kind, in which case the
		/// value is null, so indexing by event type in FillStateInner does not throw.
		/// </summary>
		private Dictionary<ConditionalRewardEventType, IConditionsSubscription> onceConditionsSubscriptionByEventTypeMap;
		private Dictionary<ConditionalRewardEventType, IConditionsSubscription> immediateConditionsSubscriptionByEventTypeMap;
		private ISubscription storageSubscription;
		private ISubscription sessionsSubscription;

		private ConditionalRewardEventManager(string descriptionPath, int rewardSystemPriority)
		{
			this.descriptionPath = descriptionPath;
			this.rewardSystemPriority = rewardSystemPriority;

			changedEventsAccumulator = new HashSet<ConditionalRewardEventType>();
			cachedReadyToClaimEventTypes = new List<ConditionalRewardEventType>();
			
			EventChanged = new BasicSubscriptionHelper<string>(nameof(EventChanged) + "@" + nameof(ConditionalRewardEventManager), 64);
			fillStateHelper = new(false, true, false, FillStateInner);
		}

		private void Initialize()
		{
			description = AssetsManager.Instance.GetSimpleSync<ConditionalRewardEventDescription>(
				path: descriptionPath,
				preloadAssets: AssetsManager.PreloadAssetsType.None,
				cachePolicy: AssetsManager.CachePolicy.Singleton
			).Value;
			
			eventTypeByIdMap = new Dictionary<string, ConditionalRewardEventType>();
			onceConditionsSubscriptionByEventTypeMap = new Dictionary<ConditionalRewardEventType, IConditionsSubscription>();
			immediateConditionsSubscriptionByEventTypeMap = new Dictionary<ConditionalRewardEventType, IConditionsSubscription>();

			foreach (var eventType in description.Events)
			{
				// Dictionary.Add throws on a repeated Id, so two events sharing an id make
				// activation fail.
				eventTypeByIdMap.Add(eventType.Id, eventType);

				IConditionsSubscription onceConditionsSubscription = null;
				// With no OnceConditions the stored subscription stays null, and FillStateInner
				// then never adds that event to the guaranteed set.
				eventType.OnceConditions?.Subscribe(out onceConditionsSubscription, () => fillStateHelper.ModelChanged());
				onceConditionsSubscriptionByEventTypeMap.Add(eventType, onceConditionsSubscription);

				IConditionsSubscription immediateConditionsSubscription = null;
				eventType.ImmediateConditions?.Subscribe(out immediateConditionsSubscription, () => fillStateHelper.ModelChanged());
				immediateConditionsSubscriptionByEventTypeMap.Add(eventType, immediateConditionsSubscription);
			}
			
			// Any write to the Storage member, including the claim and guarantee writes made here,
			// schedules another fill.
			SharedStorage.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ => fillStateHelper.ModelChanged());

			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			// With no sessions manager, per-session claim resets never happen.
			SessionsManager.Instance?.Changed.Subscribe(ref sessionsSubscription, null, OnSessionChanged);
			
			// Started last so that the first fill sees every subscription and the registered
			// provider.
			fillStateHelper.Start();
		}

		/// <summary>
		/// Returns null for a null or unknown id; the state provider turns that null into
		/// "Undefined".
		/// </summary>
		public Item GetItem(string eventId)
		{
			if (eventId == null)
			{
				return null;
			}
			if (!eventTypeByIdMap.TryGetValue(eventId, out var type))
			{
				return null;
			}
			return GetItem(type);
		}
		
		/// <summary>
		/// Claimed is checked before the ready cache, so a just-claimed event reports Claimed even
		/// while it is still cached as ready until the next fill.
		/// </summary>
		public Item GetItem(ConditionalRewardEventType eventType)
		{
			var storage = SharedStorage.Instance.Get<Storage>();
			if (storage.ClaimedConditionalRewardEventIds.Contains(eventType.Id))
			{
				return new Item(eventType, ItemState.Claimed);
			}
			if (cachedReadyToClaimEventTypes.Contains(eventType))
			{
				return new Item(eventType, ItemState.Ready);
			}
			return new Item(eventType, ItemState.Unready);
		}

		#region Save and Restore State

		/// <summary>
		/// GuaranteedEventIds holds events whose once conditions passed at least once and that are
		/// not yet claimed.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember] public HashSet<string> ClaimedConditionalRewardEventIds = new HashSet<string>();
			[YuzuMember] public HashSet<string> GuaranteedEventIds = new HashSet<string>();

			void IAsyncStorage2Member.OnChanged() { }
			
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				// The sets are copied so that edits to the clone leave the original's sets
				// untouched.
				var c = (Storage)MemberwiseClone();
				c.ClaimedConditionalRewardEventIds = new HashSet<string>(ClaimedConditionalRewardEventIds);
				c.GuaranteedEventIds = new HashSet<string>(GuaranteedEventIds);
				return c;
			}
		}

		#endregion

		#region Claim

		/// <summary>
		/// Logs and does nothing unless the event is Ready. The consumer is told before the storage
		/// write. Removing the guarantee means a per-session reset requires the once conditions to
		/// pass again.
		/// </summary>
		private void ClaimEvent(ConditionalRewardEventType eventType)
		{
			var item = GetItem(eventType);
			if (item.State != ItemState.Ready)
			{
				Log.Instance.Error($"Try to claim not {nameof(ItemState.Ready)} event {eventType.Id} {item.State}");
				return;
			}
			eventType.EventsConsumer?.OnClaimEvent();
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
			{
				storage.ClaimedConditionalRewardEventIds.Add(eventType.Id);
				storage.GuaranteedEventIds.Remove(eventType.Id);
			});
		}
		
		public enum ItemState
		{
			Unready,
			Ready,
			Claimed,
		}
		
		public class Item : IListEntity
		{
			public readonly ConditionalRewardEventType Type;
			public readonly ItemState State;

			string IListEntity.EntityId => Type.Id;

			internal Item(ConditionalRewardEventType type, ItemState state)
			{
				Type = type;
				State = state;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred) => default;
		}

		#endregion
		
		/// <summary>
		/// Runs only for a positive delta between sessions, with null treated as zero. It drops
		/// claimed ids of OncePerSession events and keeps ids that match no known event. The Any
		/// check skips the storage write when nothing would be removed.
		/// </summary>
		private void OnSessionChanged()
		{
			if((SessionsManager.Instance.TimeDeltaBetweenSessions ?? default) <= TimeSpan.Zero) return;
			
			var storage = SharedStorage.Instance.Get<Storage>();
			if(storage.ClaimedConditionalRewardEventIds.Any(claimedEventId => eventTypeByIdMap.TryGetValue(claimedEventId, out var eventType) 
			                                                                  && eventType.ReuseType == ConditionalRewardEventType.ReuseTypeEnum.OncePerSession))
			{
				AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
				{
					storage.ClaimedConditionalRewardEventIds.RemoveWhere(claimedEventId => eventTypeByIdMap.TryGetValue(claimedEventId, out var eventType) 
					                                                                       && eventType.ReuseType == ConditionalRewardEventType.ReuseTypeEnum.OncePerSession);
				});
			}
		}

		/// <summary>
		/// Runs three passes. First, it marks newly met once conditions as guaranteed. Second, it
		/// adds guaranteed, unclaimed events whose immediate conditions pass or are absent. Third,
		/// it adds unclaimed events whose immediate conditions pass on their own. It then reports
		/// the difference from the previous Ready set.
		/// </summary>
		private void FillStateInner(bool _)
		{
			var storage = SharedStorage.Instance.Get<Storage>();
			
			// Snapshot taken before clearing, to diff against the rebuilt set.
			var previousReadyEventTypes = new HashSet<ConditionalRewardEventType>(cachedReadyToClaimEventTypes);
			cachedReadyToClaimEventTypes.Clear();
			foreach (var pair in onceConditionsSubscriptionByEventTypeMap)
			{
				if (pair.Value?.Check() == true 
				    && !storage.ClaimedConditionalRewardEventIds.Contains(pair.Key.Id) 
				    && !storage.GuaranteedEventIds.Contains(pair.Key.Id))
				{
					// The guarantee is written through a storage change, whose DataChanged
					// notification schedules another fill.
					AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage writeStorage) => writeStorage.GuaranteedEventIds.Add(pair.Key.Id));
				}
			}

			foreach (string guaranteedEventId in storage.GuaranteedEventIds)
			{
				if (eventTypeByIdMap.TryGetValue(guaranteedEventId, out var eventType))
				{
					// A missing immediate-conditions subscription counts as passing here, so a
					// guaranteed event with no immediate conditions is Ready.
					if ((immediateConditionsSubscriptionByEventTypeMap[eventType]?.Check() ?? true) 
					    && !storage.ClaimedConditionalRewardEventIds.Contains(eventType.Id))
					{
						cachedReadyToClaimEventTypes.Add(eventType);
					}
				}
			}

			foreach (var pair in immediateConditionsSubscriptionByEventTypeMap)
			{
				int? count = default;
				// An event whose immediate conditions pass is Ready even if its once conditions
				// never passed.
				if (pair.Value?.Check(out count) == true
				    && !storage.ClaimedConditionalRewardEventIds.Contains(pair.Key.Id))
				{
					                        cachedReadyToClaimEventTypes.Add(pair.Key);
				}
				// A null count compares as false, so OnIncrement runs only for a positive count,
				// and it runs even for claimed events.
				if (count > 0)
				{
					                        pair.Key.EventsConsumer?.OnIncrement(count.Value);
				}
			}

			// Example: previous {A, B} and current {B, C} leave {A, C}, the events that changed.
			previousReadyEventTypes.SymmetricExceptWith(cachedReadyToClaimEventTypes);
			changedEventsAccumulator.UnionWith(previousReadyEventTypes);

			// Cleared before Notify, so anything accumulated during notification is kept for the
			// next fill.
			if (changedEventsAccumulator.Count > 0)
			{
				var eventIdsReport = changedEventsAccumulator.Select(eventType => eventType.Id).ToList();
				changedEventsAccumulator.Clear();
				EventChanged.Notify(eventIdsReport);
			}
		}

		#region IRewardsProvider
		
		public class RewardImpl : Reward
		{
			private readonly ConditionalRewardEventManager manager;
			private readonly ConditionalRewardEventType eventType;

			public RewardImpl(ConditionalRewardEventManager manager, ConditionalRewardEventType eventType) : base(eventType.Reward)
			{
				this.manager = manager;
				this.eventType = eventType;
			}

			/// <summary>
			/// Applying the reward is what records the claim.
			/// </summary>
			protected override void OnApplied()
			{
				manager.ClaimEvent(eventType);
			}

			/// <summary>
			/// Returns null when no presenter path is set; otherwise it tags the presenter's item
			/// component with this event id.
			/// </summary>
			public override Fragment CreatePresenter()
			{
				if (string.IsNullOrEmpty(eventType.DefaultPresenterPath))
				{
					return null;
				}
				var presenter = AssetsManager.Instance.GetSimpleSync<Fragment>(
					path: eventType.DefaultPresenterPath,
					preloadAssets: AssetsManager.PreloadAssetsType.Always,
					cachePolicy: AssetsManager.CachePolicy.Singleton
				).Value;
				var eventConditionalRewardEventItemComponent = presenter?.Components.Get<ConditionalRewardEventItemComponent>();
				if (eventConditionalRewardEventItemComponent != null)
				{
					eventConditionalRewardEventItemComponent.RuntimeEventId = eventType.Id;
				}
				return presenter;
			}
		}

		[TangerineTooltip("Ключ для потреюбления наград от ConditionalRewardEvent\n"
			+ "Key for consuming rewards from ConditionalRewardEvent")]
		public class ConditionalRewardEventRewardConsumerId : IRewardConsumerId
		{
			private string eventId;
			
			/// <summary>
			/// Идентификатор Event Type в ConditionalRewardEvent для которого это потребление будет работать.
			/// null - для всех сразу.
			/// The Event Type identifier in the ConditionalRewardEvent for which this consumption will work.
			/// null - for all at once.
			/// </summary>
			[TangerineTooltip("Идентификатор Event Type в ConditionalRewardEvent для которого это потребление будет работать.\n"
				+ "null - для всех сразу." 
				+ "\n"
				+ "The Event Type identifier in the ConditionalRewardEvent for which this consumption will work.\n"
				+ "null - for all at once.")]
			[YuzuMember]
			public string EventId
			{
				get => eventId;
				[Obsolete("Yuzu Only")] set => eventId = value;
			}
		}
		
		/// <summary>
		/// A null consumer type yields the first ready event with ConsumptionType Any. Any other
		/// foreign type yields null. For this class's consumer id, OnlyByEventId needs a matching
		/// EventId among the consumer ids, while OnlyByDomainConsumer and Any always match. The
		/// first match in cache order wins.
		/// </summary>
		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			if (cachedReadyToClaimEventTypes.Count <= 0)
			{
				return null;
			}
			if (rewardConsumerIdType == null)
			{
				var eventId = cachedReadyToClaimEventTypes.FirstOrDefault(eventType => eventType.ConsumptionType == ConditionalRewardEventType.ConsumptionTypeEnum.Any);
				if (eventId == null)
				{
					return null;
				}
				return new RewardImpl(this, eventId);
			}
			if (rewardConsumerIdType != typeof(ConditionalRewardEventRewardConsumerId))
			{
				return null;
			}
			var eventType = cachedReadyToClaimEventTypes.FirstOrDefault(eventType => eventType.ConsumptionType switch
			{
				ConditionalRewardEventType.ConsumptionTypeEnum.OnlyByEventId =>
					rewardConsumerIds.Any(consumerId => ((ConditionalRewardEventRewardConsumerId)consumerId)?.EventId == eventType.Id),
				ConditionalRewardEventType.ConsumptionTypeEnum.OnlyByDomainConsumer =>
					true,
				ConditionalRewardEventType.ConsumptionTypeEnum.Any =>
					true,
				_ => false,
			});
			if (eventType == null)
			{
				return null;
			}
			return new RewardImpl(this, eventType);
		}

		/// <summary>
		/// This provider never offers concurrent rewards.
		/// </summary>
		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			return null;
		}
		
		#endregion
		
		/// <summary>
		/// Throws on a second call, so only one manager exists.
		/// </summary>
		public static void Activate(string descriptionPath, int rewardSystemPriority)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException($"{nameof(ConditionalRewardEventManager)} already activated");
			}

			Instance = new ConditionalRewardEventManager(descriptionPath, rewardSystemPriority);
			Instance.Initialize();
		}
	}
}
