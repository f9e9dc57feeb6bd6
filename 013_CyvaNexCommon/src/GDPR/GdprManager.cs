/*
 * Tracks GDPR terms acceptance and player age in shared async storage and exposes them as State
 * plus a Changed notification. Activate creates the single instance, registers it as a reward
 * provider and subscribes to storage changes. Each change of the Storage member goes through the
 * fill-state helper to OnFillStateInner, which recomputes Accepted or Unaccepted and notifies.
 * Accept and Clear only write storage, so State follows them through that subscription. As a
 * reward provider, it offers a terms-of-use reward once per session until the terms are accepted.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Fragments;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.RewardSystem;
using SharedAsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.SharedStorage>;

namespace CyvaNex.Common.GDPR
{
	public class GdprManager : IRewardsProvider
	{
		/// <summary>
		/// Disabled is only the state from construction until the fill-state helper first runs
		/// OnFillStateInner.
		/// </summary>
		public enum ManagerState
		{
			Disabled,
			Unaccepted,
			Accepted
		}

		public class GdprConsumerId : IRewardConsumerId { }

		/// <summary>
		/// A reward that presents the terms-of-use window. Applying it marks the current session as
		/// shown, so ConsumeReward stops offering it for that session.
		/// </summary>
		private class RewardImpl : Reward
		{
			private readonly GdprManager manager;
			private readonly IGdprManagerEnvironment environment;

			public RewardImpl(IGdprManagerEnvironment environment, GdprManager manager) : base(null)
			{
				this.environment = environment;
				this.manager = manager;
			}

			protected override void OnApplied()
			{
				manager.FixTermsShowed();
			}

			public override Fragment CreatePresenter()
			{
				// Item1 of the environment's window info is loaded as a Fragment. LoadOrDefault is
				// given a factory that builds an InteractivePhasedFragment from Item2 as the
				// default.
				return environment.TermsOfUseWindowInfo.Item1.LoadOrDefault<Fragment>(() => new InteractivePhasedFragment(environment.TermsOfUseWindowInfo.Item2));
			}
		}

		/// <summary>
		/// Persisted consent data. Clone is a memberwise copy, and every field is a bool, int or
		/// string.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool IsTermsAccepted;
			[YuzuMember]
			public int PlayerAge;
			[YuzuMember]
			public string TermsShowedForSessionId;

			void IAsyncStorage2Member.OnChanged() { }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (Storage)MemberwiseClone();
			}
		}

		public static GdprManager Instance { get; private set; }

		public ManagerState State { get; private set; }

		/// <summary>
		/// Read from storage on every access rather than cached, so it reflects Accept and Clear
		/// immediately.
		/// </summary>
		public int PlayerAge => SharedAsyncStorage.Instance.Get<Storage>().PlayerAge;

		private readonly FillStateHelper fillStateHelper;
		private readonly IGdprManagerEnvironment environment;
		private readonly int rewardSystemPriority;

		public readonly SubscriptionHelper Changed;

		private ISubscription storageSubscription;

		private GdprManager(IGdprManagerEnvironment environment, int rewardSystemPriority)
		{
			this.environment = environment;
			this.rewardSystemPriority = rewardSystemPriority;
			State = ManagerState.Disabled;
			Changed = new BasicSubscriptionHelper("GdprManager", 64);
			fillStateHelper = new FillStateHelper(
					true,
					true,
					false,
					OnFillStateInner
				);
		}

		public void Accept(int age)
		{
			SharedAsyncStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.IsTermsAccepted = true;
				storage.PlayerAge = age;
			});
		}

		public void Clear()
		{
			SharedAsyncStorage.Change<Storage>((ref Storage storage) =>
			{
				storage.IsTermsAccepted = false;
				storage.PlayerAge = 0;
			});
		}

		private void Initialize()
		{
			RewardsManager.Instance.RegisterProvider(this, rewardSystemPriority);
			// The subscription is filtered to the Storage member type, so other shared-storage
			// data does not trigger a refill.
			SharedAsyncStorage.Instance.DataChanged.Subscribe(ref storageSubscription, null, typeof(Storage), _ => fillStateHelper.ModelChangedForSubscription());
		}

		private void OnFillStateInner(bool animated)
		{
			State = SharedAsyncStorage.Instance.Get<Storage>().IsTermsAccepted ? ManagerState.Accepted : ManagerState.Unaccepted;
			Changed?.Notify();
		}

		private void ResetTermsShowed()
		{
			SharedAsyncStorage.Instance.Get<Storage>().TermsShowedForSessionId = null;
			return;
		}

		private void FixTermsShowed()
		{
			// Storing the session id marks the terms as shown for the running session; a new
			// session id makes them eligible again.
			SharedAsyncStorage.Instance.Get<Storage>().TermsShowedForSessionId = Game.Instance.SessionId;
			return;
		}

		Reward IRewardsProvider.ConsumeReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType)
		{
			// A null consumer type accepts any consumer; otherwise only GdprConsumerId is served.
			if (rewardConsumerIdType != null && rewardConsumerIdType != typeof(GdprConsumerId)) return null;

			var storage = SharedAsyncStorage.Instance.Get<Storage>();
			// Example: the stored id is S1, the current session is S2 and the terms are not
			// accepted, so a reward is returned. After it is applied, the stored id becomes S2 and
			// the result is null until the next session. Once the terms are accepted, nothing is
			// offered.
			if (!string.Equals(storage.TermsShowedForSessionId, Game.Instance.SessionId) && !storage.IsTermsAccepted)
			{
				return new RewardImpl(environment, this);
			}
			return null;
		}

		Reward IRewardsProvider.ConsumeConcurrentReward(Type rewardConsumerIdType, IEnumerable<IRewardConsumerId> rewardConsumerIds, Type activityType, Reward activeReward)
		{
			// Never offers a reward alongside one that is already active.
			return null;
		}

		public static void Activate(IGdprManagerEnvironment environment, int rewardSystemPriority)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("GdprManager already activated");
			}
			// Instance is assigned before Initialize, so storage callbacks raised during
			// registration already see it.
			Instance = new GdprManager(environment, rewardSystemPriority);
			Instance.Initialize();
		}
	}
}
