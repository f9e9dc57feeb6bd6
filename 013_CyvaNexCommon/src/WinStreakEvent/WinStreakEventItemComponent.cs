/*
 * A component that shows the win-streak event state on child nodes: remaining time, current level,
 * maximum level and current reward. It reads WinStreakEventManager's current item. The fill helper
 * runs while the owner is in the game. Each fill writes level, max level and reward once and
 * records whether the item has an availability time. While that flag is set, OnUpdate rewrites the
 * timer every frame from a freshly fetched item. OnCleanState releases any stored event
 * subscription. The four reference properties are locked against external edits.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Win Streak Event/")]
	[TangerineTooltip("Компонент необходим для отображения всех возможных параметров WinStreak\nThe component is needed to display all possible WinStreak parameters")]
	public partial class WinStreakEventItemComponent : CitronComponent<WinStreakEventItemComponent>, IPropertyLocker
	{
		FillStateHelper fillStateHelper;
		ISubscription playStreakEventSubscription;
		/// <summary>
		/// Set only by FillState, and true only when the item had an AvailabilityTime at the last
		/// fill. It gates the per-frame timer refresh.
		/// </summary>
		bool updateRequired;
		
		readonly LimeReferenceHelper<INumberAcceptor> timerReferenceHelper;
		readonly LimeReferenceHelper<INumberAcceptor> levelReferenceHelper;
		readonly LimeReferenceHelper<INumberAcceptor> maxLevelReferenceHelper;
		readonly LimeReferenceHelper<IRewardComponent> rewardReferenceHelper;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на NumberAcceptor. Для вывода времени конца события.\nA reference to a NumberAcceptor.To display the end time of an event.")]
		public LimeReferenceHelper<INumberAcceptor> TimerReference
		{
			get { return timerReferenceHelper; }
			set { timerReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на NumberAcceptor. Для отображения номера уровня.\n\nA reference to a NumberAcceptor. To display the number of level.")]
		public LimeReferenceHelper<INumberAcceptor> LevelReference
		{
			get { return levelReferenceHelper; }
			set { levelReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на NumberAcceptor. Для отображения максимального уровня.\n\nA reference to a NumberAcceptor. To display the max level.")]
		public LimeReferenceHelper<INumberAcceptor> MaxLevelReference
		{
			get { return maxLevelReferenceHelper; }
			set { maxLevelReferenceHelper.SyncSetWith(value); }
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на RewardComponent. Для отображения текущей награды за достижения в эвенте.\n\nLink to RewardComponent. To display the current reward for achievements in the event.")]
		public LimeReferenceHelper<IRewardComponent> RewardReference
		{
			get { return rewardReferenceHelper; }
			set { rewardReferenceHelper.SyncSetWith(value); }
		}

		public WinStreakEventItemComponent()
		{
			// The timer, Level and MaxLevel targets are found by name below the owner.
			timerReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "TimerText", ReferenceTargetPathTypeEnum.Relative, false, true, "");
			levelReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Level", ReferenceTargetPathTypeEnum.Relative, false, false);
			maxLevelReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "MaxLevel", ReferenceTargetPathTypeEnum.Relative, false, false);
			// A null path with Descendants makes the reward reference collect IRewardComponent
			// instances below the owner, unlike the three named targets.
			rewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this, null, ReferenceTargetPathTypeEnum.Descendants);
			CtorPartial();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// A null owner counts as not in the game, so the fill helper is stopped.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		protected override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			// Without an availability time there is no countdown to refresh, so the frame work is
			// skipped.
			if (!updateRequired)
			{
				return;
			}

			// The item is fetched again each frame instead of being cached from FillState, so the
			// timer follows the manager's current time.
			WinStreakEventManager.Item item =
				WinStreakEventManager.Instance.GetItem();

			foreach (INumberAcceptor table in timerReferenceHelper.EnumerateReferencedInstances())
			{
				// The timer gets the remaining time in seconds, for example 1.5 minutes becomes
				// 90. If the time has since become null, the timer shows 0 until the next fill
				// clears the flag.
				table.Number = item.AvailabilityTime.HasValue ? item.AvailabilityTime.Value.TotalSeconds : 0d;
			}
		}

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		void FillState(bool animated)
		{
			// Cleared first so that a refill stops the timer refresh unless the new item still has
			// a time.
			updateRequired = false;

			WinStreakEventManager.Item item =
				WinStreakEventManager.Instance.GetItem();

			foreach (INumberAcceptor table in levelReferenceHelper.EnumerateReferencedInstances())
			{
				table.Number = item.Level;
			}

			foreach (INumberAcceptor table in maxLevelReferenceHelper.EnumerateReferencedInstances())
			{
				// The maximum comes from the item's Description, not from the item itself.
				table.Number = item.Description.MaxLevel;
			}

			foreach (IRewardComponent table in rewardReferenceHelper.EnumerateReferencedInstances())
			{
				table.ProvideType(item.CurrentReward);
			}

			// Decided after the static values are written. It turns the per-frame timer on only
			// for items with an availability time.
			updateRequired = item.AvailabilityTime.HasValue;
		}

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
		void OnCleanState()
		{
			// The null-conditional allows this to run when no subscription was stored. Setting the
			// field to null prevents a second unsubscribe on a later clean.
			playStreakEventSubscription?.Unsubscribe();
			playStreakEventSubscription = null;
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Internal changes are never locked.
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(TimerReference):
				case nameof(LevelReference):
				case nameof(MaxLevelReference):
				case nameof(RewardReference):
					// All four reference properties are locked for external edits; any other
					// property name is left editable.
					return true;
			}

			return false;
		}
	}
}
