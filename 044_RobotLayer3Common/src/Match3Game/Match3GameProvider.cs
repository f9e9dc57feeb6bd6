/*
 * Abstract base for one match-3 level session. It holds the level's fixed parameters and turns the
 * public Notify calls from the game into abstract hooks that a subclass implements. The isSpent,
 * isReturned and isRewarded flags make sure that spending, returning and rewarding each happen
 * only once. A win return happens only after a first move has spent, while the reward on win
 * confirmation happens once whether or not anything was spent. Context lookups check the provider
 * itself first and then the current activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Match3.Game;
using Match3.Game.Common.Support;
using Match3.Meta;

namespace Robot.Layer3.Common.Match3Game
{
	public abstract class Match3GameProvider : IContextSeeker
	{
		/// <summary>
		/// Selector passed to GetRewardType. Each subclass decides how each value maps to a reward
		/// type.
		/// </summary>
		public enum RewardSelectType
		{
			Common,
			Additional,
			Earned,
			Sum,
		}

		public readonly string LevelLabel;
		public readonly int AttemptsCount;
		public readonly Match3LevelInfo LevelInfo;
		public readonly bool IsExitForbidden;
		public readonly bool IsAutoStartLevel;

		public readonly IMetadataProvider MetadataProvider;
		public readonly SubscriptionHelper RewardValuesChanged;

		protected IEnvironment Environment;

		/// <summary>
		/// One-shot flags. Nothing in this class clears them, so each guarded hook runs at most
		/// once for each provider instance.
		/// </summary>
		private bool isSpent;
		private bool isReturned;
		private bool isRewarded;

		public interface IEnvironment
		{
			void UpdatePlaySummary();
		}

		public interface IMetadataProvider
		{
			bool TryFindMeta<M>(out M meta);
			M FindMetaOrDefault<M>();
			IEnumerable<M> EnumerateMeta<M>();
		}

		/// <summary>
		/// Null-object provider used when the constructor gets null. MetadataProvider is therefore
		/// never null, and lookups on it simply find nothing.
		/// </summary>
		private class DummyMetadataProvider : IMetadataProvider
		{
			public static readonly DummyMetadataProvider Instance = new DummyMetadataProvider();

			bool IMetadataProvider.TryFindMeta<M>(out M meta)
			{
				meta = default;
				return false;
			}

			M IMetadataProvider.FindMetaOrDefault<M>()
			{
				return default;
			}

			IEnumerable<M> IMetadataProvider.EnumerateMeta<M>()
			{
				return Enumerable.Empty<M>();
			}
		}

		public abstract bool IsExtraTurnsBonusesWithReward { get; }

		public abstract ILevelPlaySummary LevelPlaySummary { get; }

		public abstract IMatch3BoardMonitor BoardMonitor { get; }

		protected Match3GameProvider(
			string levelLabel,
			int attemptsCount,
			Match3LevelInfo levelInfo,
			IMetadataProvider metadataProvider,
			bool isExitForbidden,
			bool isAutoStartLevel)
		{
			LevelLabel = levelLabel;
			AttemptsCount = attemptsCount;
			LevelInfo = levelInfo;
			IsExitForbidden = isExitForbidden;
			IsAutoStartLevel = isAutoStartLevel;

			MetadataProvider = metadataProvider ?? DummyMetadataProvider.Instance;
			RewardValuesChanged = new BasicSubscriptionHelper(nameof(Match3GameProvider));
		}

		public abstract RewardType GetRewardType(RewardSelectType selectType);

		public abstract void OnMatch3ItemKindCollected(ItemKindCollectedEventArg itemKindCollectedEventArg);

		/// <summary>
		/// The flag is set before the hook runs, so isSpent stays true even if OnSpendOnFirstMove
		/// returns false. Every later call returns false and does not call the hook.
		/// </summary>
		public bool NotifyFirstMoveMade(Match3StartParameters startParameters)
		{
			if (isSpent)
			{
				return false;
			}

			isSpent = true;
			return OnSpendOnFirstMove(startParameters);
		}

		public void NotifyWonHappened(Match3StartParameters startParameters, Match3WinParameters winParameters)
		{
			// A win before any first move does nothing, and so does a second win. On the first
			// valid win, OnReturnOnWin runs before OnWon.
			if (isReturned || !isSpent)
			{
				return;
			}

			isReturned = true;
			OnReturnOnWin(startParameters, winParameters);
			OnWon();
		}

		public void NotifyMovesReplenished()
		{
			OnMovesReplenished();
		}

		public void NotifyFailed(Match3Manager.Match3FailReason reason)
		{
			OnFailed(reason);
		}

		public void NotifyStart()
		{
			OnStart();
		}

		public void NotifyWonConfirmed(Match3StartParameters startParameters, Match3WinParameters winParameters)
		{
			// Unlike NotifyWonHappened, this does not check isSpent. The reward is granted on the
			// first confirmation only.
			if (!isRewarded)
			{
				isRewarded = true;
				OnRewardOnWin(startParameters, winParameters);
			}
		}

		public void TryReplay()
		{
			OnReplay();
		}

		protected abstract bool OnSpendOnFirstMove(Match3StartParameters startParameters);
		protected abstract void OnReturnOnWin(Match3StartParameters startParameters, Match3WinParameters winParameters);
		protected abstract void OnWon();
		protected abstract void OnRewardOnWin(Match3StartParameters startParameters, Match3WinParameters winParameters);
		protected abstract void OnReplay();
		protected abstract void OnFailed(Match3Manager.Match3FailReason reason);
		protected abstract void OnMovesReplenished();
		protected abstract void OnStart();

		public abstract bool IsSpendsAcquired();

		public void OnAttachedToEnvironment(IEnvironment environment)
		{
			// A provider can be attached only once. A second attach throws even when it passes the
			// same environment. Attaching null leaves the provider unattached, so a later attach
			// still succeeds.
			if (Environment != null)
			{
				throw new Exception("Match3GameProvider already attached");
			}

			Environment = environment;
		}

		public abstract bool IsSkipCompliments();
		public abstract bool IsBoardDrawingDisabled();
		public abstract string GetCustomBoardPath();

		/// <summary>
		/// Compares LevelInfo by reference, because Match3LevelInfo defines no equality operator. A
		/// null argument throws.
		/// </summary>
		public virtual bool IsDuplicateOf(Match3GameProvider another)
		{
			return LevelInfo == another.LevelInfo;
		}

		/// <summary>
		/// The provider itself is checked before the current activity, and both checks share the
		/// same analyzedObjects set. Returns null when neither produces a match.
		/// </summary>
		protected C BaseFindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects) where C : class
		{
			if (ContextSeeker.AnalyzeObject(this, predicate, analyzedObjects, out var finded))
			{
				return finded;
			}

			if (ContextSeeker.AnalyzeObject(ActivityManager.Instance.GetActivity(), predicate, analyzedObjects, out finded))
			{
				return finded;
			}

			return null;
		}

		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			return BaseFindContext(predicate, analyzedObjects);
		}
	}
}
