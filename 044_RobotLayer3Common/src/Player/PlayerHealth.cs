/*
 * Tracks the player's lives, the timer that restores them one at a time, and an "infinity" timer
 * during which lives are not spent, all kept in one Storage record in the shared async storage.
 * Activate creates the single instance and hooks OnTimeTick to the time manager, and each tick
 * drains the infinity timer and turns whole restore periods into lives. ConsumeLife spends a life
 * and hands back a LifeConsumption, which can refund it or start a view transition. View-facing
 * reads add pending transition values on top of the stored count. The two reward item types and
 * the match-3 start check read and change the same record through Instance.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Robot.Layer3.Common.Match3Meta;
using Yuzu;
using AsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace Robot.Layer3.Common.Player
{
	public class PlayerHealth : IMatch3StartCondition
	{
		public enum Setting
		{
			HealthRestoreTimeSec,
			DefaultMaxHealthCount,
			RestoreHealthInGamePurchaseId,
		}

		public enum ModeType
		{
			Empty,
			NotFull,
			Full,
			Infinity,
		}

		public interface IEventsConsumer
		{
			void OnInfinityHealthTimeAdded(double seconds, string reasonTag);
		}

		public const string CommonHealthTransition = "CommonHealthTransition";

		public static PlayerHealth Instance { get; private set; }

		private readonly IEventsConsumer eventsConsumer;
		private readonly SettingsProvider<Setting> settings;
		private readonly LegacySubscriptionHelperAdapter storageChangedAdapter;
		private readonly Dictionary<Action, TransitionalNumberManager.ISubscription> actionToTransitionSubscriptionMap =
			new Dictionary<Action, TransitionalNumberManager.ISubscription>();

		public int MaxHealth { get; }

		/// <summary>
		/// These four properties are recomputed from storage and settings on every read.
		/// </summary>
		public double InfinityHealthTime => CalculateInfinityHealthTimerSec();
		public TimeSpan DisplayedTime => CalculateDisplayedTime();
		public TimeSpan HealthFullRestoreTime => CalculateHealthFullRestoreTime();
		public TimeSpan HealthCurrentRestoreTime => CalculateHealthCurrentRestoreTime();

		private PlayerHealth(SettingsProvider<Setting> settings, IEventsConsumer eventsConsumer)
		{
			this.settings = settings;
			this.eventsConsumer = eventsConsumer;
			// MaxHealth is read once here; CalculateHealth reads the same setting again as the
			// count to use before any HealthCount has been stored.
			MaxHealth = settings.GetValue<int>(Setting.DefaultMaxHealthCount);
			storageChangedAdapter = new LegacySubscriptionHelperAdapter(
				AsyncStorage.Instance.CreateSubscriptionHelperForType<Storage>("PlayerHealth", 50));
		}

		/// <summary>
		/// Must run once before Instance is used, because the reward items and other callers go
		/// through Instance; a second call throws.
		/// </summary>
		public static void Activate(SettingsProvider<Setting> settings, IEventsConsumer eventsConsumer)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("PlayerHealth already activated");
			}

			Instance = new PlayerHealth(settings, eventsConsumer);
			Instance.Initialize();
		}

		private void Initialize()
		{
			TimeManager.Instance.TimeTicked += OnTimeTick;
		}

		/// <summary>
		/// The callback fires on Storage changes and on CommonHealthTransition changes, and once
		/// immediately so the caller starts from the current state. Subscribing the same delegate
		/// twice throws on the dictionary Add, after the storage subscription has already been
		/// made.
		/// </summary>
		public void Subscribe(Action onChanged)
		{
			storageChangedAdapter.Subscribe(onChanged);
			var transitionSubscription = TransitionalNumberManager.Instance.Subscribe(CommonHealthTransition, onChanged);
			actionToTransitionSubscriptionMap.Add(onChanged, transitionSubscription);
			onChanged();
		}

		/// <summary>
		/// An unknown delegate is not an error here: the transition disposal is skipped, but the
		/// storage unsubscribe still runs.
		/// </summary>
		public void Unsubscribe(Action onChanged)
		{
			if (actionToTransitionSubscriptionMap.TryGetValue(onChanged, out var transitionSubscription))
			{
				transitionSubscription.Dispose();
				actionToTransitionSubscriptionMap.Remove(onChanged);
			}

			storageChangedAdapter.Unsubscribe(onChanged);
		}

		/// <summary>
		/// Returns null when there are no lives. In infinity mode it returns a zero-count
		/// consumption, so Return adds nothing and IsSignificant is false. Otherwise the stored
		/// count is decremented from CalculateHealth(false); with nothing stored yet and a default
		/// of 5, HealthCount becomes 4.
		/// </summary>
		public LifeConsumption ConsumeLife()
		{
			if (CalculateMode(false) == ModeType.Empty)
			{
				return null;
			}

			if (CalculateMode(false) == ModeType.Infinity)
			{
				return new LifeConsumption(this, 0);
			}

			var result = new LifeConsumption(this, 1);
			AsyncStorage.Change<Storage>((ref Storage s) => s.HealthCount = CalculateHealth(false) - 1, true);

			return result;
		}

		/// <summary>
		/// The timer increase and the refill to MaxHealth happen in one storage change; the events
		/// consumer is notified afterwards and may be null.
		/// </summary>
		public void AddInfinityHealthTime(double seconds, string reasonTag)
		{
			AsyncStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.InfinityHealthTimerSec += seconds;
				storage.HealthCount = MaxHealth;
			}, true);

			eventsConsumer?.OnInfinityHealthTimeAdded(seconds, reasonTag);
		}

		private void OnTimeTick()
		{
			var deltaTimeForPositiveAction = 0.0;
			var deltaTimeForNegativeAction = 0.0;

			// True when either anti-cheat timer has no stored value yet; it is passed as the flag
			// of the change that stores both deltas.
			var inAntiCheat = !AsyncStorage.Instance.Get<Storage>().PositiveActionTimerStorage.HasValue ||
								!AsyncStorage.Instance.Get<Storage>().NegativeActionTimerStorage.HasValue;

			AsyncStorage.Change<Storage>((ref Storage storage) =>
			{
				deltaTimeForPositiveAction = TimeManager.Instance.CalcAndStoreAntiCheatPositiveDeltaTime(ref storage.PositiveActionTimerStorage);
				deltaTimeForNegativeAction = TimeManager.Instance.CalcAndStoreAntiCheatNegativeDeltaTime(ref storage.NegativeActionTimerStorage);
			}, inAntiCheat);

			if (InfinityHealthTime > 0)
			{
				// The remaining time is zeroed rather than allowed to go negative. With 10 s left,
				// a delta of 3 leaves 7, and a delta of 12 leaves 0.
				if (AsyncStorage.Instance.Get<Storage>().InfinityHealthTimerSec <= deltaTimeForNegativeAction)
				{
					AsyncStorage.Change<Storage>((ref Storage storage) => storage.InfinityHealthTimerSec = 0, true);
				}
				else
				{
					AsyncStorage.Change<Storage>((ref Storage storage) => storage.InfinityHealthTimerSec -= deltaTimeForNegativeAction, false);
				}
			}

			if (CalculateHealth(false) < MaxHealth)
			{
				// Counts the whole restore periods in the accumulator. With HealthRestoreTimeSec
				// 1800 and 3700 s accumulated, timesPass is 2.
				int timesPass = (int)(AsyncStorage.Instance.Get<Storage>().HealthRestoreTimeAccumulatorSec / settings.GetValue<int>(Setting.HealthRestoreTimeSec));
				if (timesPass > 0)
				{
					AsyncStorage.Change<Storage>((ref Storage storage) =>
					{
						// IncreaseHealth clamps at MaxHealth. If health is then full, the leftover
						// time is dropped; otherwise only the spent periods are subtracted, so
						// 3700 becomes 100.
						IncreaseHealth(timesPass, false);
						if (CalculateHealth(false) >= MaxHealth)
						{
							storage.HealthRestoreTimeAccumulatorSec = 0;
						}
						else
						{
							storage.HealthRestoreTimeAccumulatorSec -= timesPass * settings.GetValue<int>(Setting.HealthRestoreTimeSec);
						}
					}, true);
				}
				else
				{
					// Time is added only on ticks where no period was converted; the delta of a
					// converting tick is not added.
					AsyncStorage.Change<Storage>((ref Storage storage) => storage.HealthRestoreTimeAccumulatorSec += deltaTimeForPositiveAction, false);
				}
			}
			else if (AsyncStorage.Instance.Get<Storage>().HealthRestoreTimeAccumulatorSec > 0)
			{
				// At full health any leftover accumulated time is cleared, so restoring starts
				// from zero after the next life is spent.
				AsyncStorage.Change<Storage>((ref Storage storage) => storage.HealthRestoreTimeAccumulatorSec = 0, true);
			}
		}

		public IInGamePurchaseType GetRestoreHealthPurchase()
		{
			return InGamePurchaseTypesManager.Instance.GetInGamePurchaseType(settings.GetValue<string>(Setting.RestoreHealthInGamePurchaseId));
		}

		public ModeType CalculateMode(bool isForView)
		{
			return CalculateMode(isForView, null, null);
		}

		/// <summary>
		/// Infinity wins over any health count and is decided without isForView. The transition ids
		/// let a caller add pending values before the mode is chosen.
		/// </summary>
		public ModeType CalculateMode(bool isForView, string applyInfinityTransitionId, string applyHealthTransitionId)
		{
			var infinityTimerSec = CalculateInfinityHealthTimerSec(applyInfinityTransitionId);

			if (infinityTimerSec > 0)
			{
				return ModeType.Infinity;
			}

			var healthCount = CalculateHealth(isForView, applyHealthTransitionId);

			if (healthCount <= 0)
			{
				return ModeType.Empty;
			}

			return healthCount < MaxHealth ? ModeType.NotFull : ModeType.Full;
		}
		
		/// <summary>
		/// Starts from the stored count, or from the default max if none has been stored. It then
		/// adds the current value of the given transition and, for views, of
		/// CommonHealthTransition. For example, stored 3 plus an active consumption transition of 1
		/// shows 4. The result is capped at MaxHealth but has no lower limit.
		/// </summary>
		public int CalculateHealth(bool isForView = true, string applyHealthTransitionId = null)
		{
			var healthCount = AsyncStorage.Instance.Get<Storage>().HealthCount ?? settings.GetValue<int>(Setting.DefaultMaxHealthCount);

			if (applyHealthTransitionId != null)
			{
				// A subscription with a null callback is used only to read the current value and
				// is disposed at once.
				using (var transition = TransitionalNumberManager.Instance.Subscribe(applyHealthTransitionId, null))
				{
					healthCount += (int)transition.Value;
				}
			}

			if (isForView)
			{
				using (var transition = TransitionalNumberManager.Instance.Subscribe(CommonHealthTransition, null))
				{
					healthCount += (int)transition.Value;
				}
			}

			return Math.Min(healthCount, MaxHealth);
		}
		
		/// <summary>
		/// Static because it reads only the shared storage, so it works without
		/// PlayerHealth.Instance.
		/// </summary>
		public static double CalculateInfinityHealthTimerSec(string applyInfinityTransitionId = null)
		{
			double infinityHealthTimerSec = AsyncStorage.Instance.Get<Storage>().InfinityHealthTimerSec;

			if (applyInfinityTransitionId != null)
			{
				using (var transitionalValue = TransitionalNumberManager.Instance.Subscribe(applyInfinityTransitionId, null))
				{
					infinityHealthTimerSec += transitionalValue.Value;
				}
			}

			return infinityHealthTimerSec;
		}

		/// <summary>
		/// A count of 0 does nothing. Other counts are clamped into 0..MaxHealth, so a negative
		/// count cannot take health below zero.
		/// </summary>
		private void IncreaseHealth(int count, bool resetAntiCheat)
		{
			if (count == 0)
			{
				return;
			}

			AsyncStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.HealthCount = Mathf.Clamp(CalculateHealth(false) + count, 0, MaxHealth);

				if (resetAntiCheat)
				{
					// Clearing the positive timer makes the next tick's inAntiCheat true.
					storage.PositiveActionTimerStorage = null;
				}
			}, true);
		}

		private TimeSpan CalculateDisplayedTime()
		{
			var mode = CalculateMode(true);

			switch (mode)
			{
				case ModeType.Empty:
				case ModeType.NotFull:
					// The time left in the current period plus the positive anti-cheat overhead,
					// floored at 0 and rounded up. For example, 1800 - 1799.2 + 0 = 0.8 is shown
					// as 1 s. Because it uses the view mode, a pending transition can change which
					// branch runs.
					return TimeSpan.FromSeconds(Math.Ceiling(Math.Max(0, settings.GetValue<int>(Setting.HealthRestoreTimeSec) -
						AsyncStorage.Instance.Get<Storage>().HealthRestoreTimeAccumulatorSec +
						TimeManager.Instance.GetAntiCheatPositiveOverheadTime(AsyncStorage.Instance.Get<Storage>().PositiveActionTimerStorage))));
				case ModeType.Infinity:
					return TimeSpan.FromSeconds(Math.Ceiling(InfinityHealthTime +
						TimeManager.Instance.GetAntiCheatNegativeOverheadTime(AsyncStorage.Instance.Get<Storage>().NegativeActionTimerStorage)));
				default:
					// Full mode yields -1 s as the "no timer" value, as the two methods below also
					// do.
					return TimeSpan.FromSeconds(-1);
			}
		}

		private TimeSpan CalculateHealthFullRestoreTime()
		{
			var mode = CalculateMode(false);

			switch (mode)
			{
				case ModeType.Empty:
				case ModeType.NotFull:
					var healthCount = CalculateHealth(false);
					// Time until all missing lives are back. With max 5, health 3, a period of
					// 1800 and 600 accumulated, the result is 2*1800-600 = 3000 s.
					return TimeSpan.FromSeconds((MaxHealth - healthCount) * settings.GetValue<int>(Setting.HealthRestoreTimeSec) -
						 AsyncStorage.Instance.Get<Storage>().HealthRestoreTimeAccumulatorSec);
				default:
					return TimeSpan.FromSeconds(-1);
			}
		}

		private TimeSpan CalculateHealthCurrentRestoreTime()
		{
			var mode = CalculateMode(false);

			switch (mode)
			{
				case ModeType.Empty:
				case ModeType.NotFull:
					// Unlike DisplayedTime, this has no anti-cheat overhead, no clamping and no
					// rounding.
					return TimeSpan.FromSeconds(settings.GetValue<int>(Setting.HealthRestoreTimeSec) -
						AsyncStorage.Instance.Get<Storage>().HealthRestoreTimeAccumulatorSec);
				default:
					return TimeSpan.FromSeconds(-1);
			}
		}

		/// <summary>
		/// Returned by ConsumeLife so that one spent life can be given back at most once; the
		/// returned flag blocks repeat refunds.
		/// </summary>
		public class LifeConsumption
		{
			private readonly PlayerHealth playerHealth;
			private readonly int count;
			private bool returned;

			public LifeConsumption(PlayerHealth playerHealth, int count)
			{
				this.count = count;
				this.playerHealth = playerHealth;
			}

			public void Return()
			{
				if (returned)
				{
					return;
				}

				returned = true;
				playerHealth.IncreaseHealth(count, false);
			}

			/// <summary>
			/// Gives null when there is nothing to show, so callers must handle null. Otherwise it
			/// opens a CommonHealthTransition keyed by this consumption with the spent count, which
			/// CalculateHealth adds back for views.
			/// </summary>
			public TransitionalNumberManager.ITransition TryCreateHealthTransition()
			{
				if (!IsSignificant())
				{
					return null;
				}

				var transition = TransitionalNumberManager.Instance.BeginTransition(CommonHealthTransition, this);
				transition.Value = count;
				return transition;
			}

			public bool IsSignificant()
			{
				return count > 0 && !returned;
			}

			public override string ToString()
			{
				return "LifeConsumption";
			}
		}

		/// <summary>
		/// A reward that adds Count lives when applied, capped at MaxHealth, and clears the
		/// positive anti-cheat timer. The public parameterless constructor is a compile error to
		/// call and exists for the Yuzu serializer.
		/// </summary>
		public class HealthRewardItem : IRewardItem, IListEntity
		{
			string IListEntity.EntityId => null;

			[YuzuMember]
			public int Count { get; [Obsolete("Yuzu Only")] set; }

			[Obsolete("For Yuzu Only", true)]
			public HealthRewardItem()
			{

			}

			string IRewardItem.GetModeMarkerId()
			{
				return "Health";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var acceptor in suggestedNumberAcceptors)
					{
						acceptor.Number = Count;
					}
				}
			}

			void IRewardItem.Apply()
			{
				// Instance must already be activated when a reward is applied.
				PlayerHealth.Instance.IncreaseHealth(Count, true);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merging two health rewards sums their counts into this one; a reward of any other
			/// type is refused.
			/// </summary>
			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				if (another is HealthRewardItem anotherNewHealthRanksRewardItem)
				{
					Count += anotherNewHealthRanksRewardItem.Count;
					return true;
				}

				return false;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}
		
		/// <summary>
		/// A reward that adds TimeSec seconds of infinity time and refills lives through
		/// AddInfinityHealthTime. The float is widened to double on that call.
		/// </summary>
		public class InfinityRewardItem : IRewardItem, IListEntity
		{
			string IListEntity.EntityId => null;

			[YuzuMember]
			public float TimeSec { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember]
			[TangerineTooltip("Источник награды для аналитики, необходимо текстовое значение.\n\nReward source for analytics, text value required.")]
			public string ReasonTag { get; [Obsolete("Yuzu Only")] set; }

			[Obsolete("For Yuzu Only", true)]
			public InfinityRewardItem()
			{

			}

			string IRewardItem.GetModeMarkerId()
			{
				return "InfinityHealth";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var acceptor in suggestedNumberAcceptors)
					{
						acceptor.Number = TimeSec;
					}
				}
			}

			void IRewardItem.Apply()
			{
				PlayerHealth.Instance.AddInfinityHealthTime(TimeSec, ReasonTag);
			}

			public IRewardItem BuildForApplying()
			{
				return this;
			}

			/// <summary>
			/// Merging sums TimeSec but keeps this item's ReasonTag.
			/// </summary>
			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				if (another is InfinityRewardItem anotherInfinityRewardItem)
				{
					TimeSec += anotherInfinityRewardItem.TimeSec;
					return true;
				}

				return false;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return IListEntity.AfterType.None;
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		/// <summary>
		/// HealthCount is null until first written, and readers treat null as the default max.
		/// Every field is a value type, so the memberwise Clone yields an independent copy.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember] public int? HealthCount;
			[YuzuMember] public double HealthRestoreTimeAccumulatorSec;
			[YuzuMember] public double InfinityHealthTimerSec;
			[YuzuMember] public double? PositiveActionTimerStorage;
			[YuzuMember] public double? NegativeActionTimerStorage;

			void IAsyncStorage2Member.OnChanged()
			{

			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var result = (Storage)MemberwiseClone();
				return result;
			}
		}

		/// <summary>
		/// Ignores view transitions: a level can start with any stored life or any infinity time
		/// left.
		/// </summary>
		bool IMatch3StartCondition.CheckCondition(Match3LevelId levelId)
		{
			return CalculateHealth(false) > 0 || AsyncStorage.Instance.Get<Storage>().InfinityHealthTimerSec > 0;
		}
	}
}
