using Lime;
using System;
using Yuzu;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using INumberAcceptor = Cyvinix.Core1.Common.Utils.INumberAcceptor;

namespace CyvaNex.Common.PlayStreakEvent
{
	/// <summary>
	/// Компонент необходим для отображения всех возможных параметров PlayStreakEventManager
	///
	/// The component is needed to display all possible PlayStreakEventManager parameters.
	/// </summary>

	[TangerineRegisterComponent]
	[TangerineMenuPath("Play Streak Event/")]
	[TangerineTooltip("Компонент необходим для отображения всех возможных параметров PlayStreakEventManager\n\nThe component is needed to " +
	                  "display all possible PlayStreakEventManager parameters.")]
	public partial class PlayStreakEventItemComponent: CitronComponent<PlayStreakEventItemComponent>, IPropertyLocker
	{
		private FillStateHelper fillStateHelper;
		private ISubscription playStreakEventSubscription;

		/// <summary>
		/// Values are pushed only while the owner is in the game, so editor or detached instances
		/// never read PlayStreakEventManager.
		/// </summary>
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			// Null-conditional with == true treats a missing owner as not in game, which stops
			// filling.
			if ((Owner)?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		/// <summary>
		/// Every target is refilled from one snapshot from GetItem(true), so all displayed numbers
		/// come from the same item.
		/// </summary>
		private void FillState(bool animated)
		{
			PlayStreakEventManager.Item playStreakEvent = PlayStreakEventManager.Instance.GetItem(true);
			
			// A reference can resolve to several instances, and each gets the same value. An
			// unresolved reference yields nothing to set.
			foreach (INumberAcceptor numberAcceptor in progressReferenceHelper.EnumerateReferencedInstances())
			{
				numberAcceptor.Number = playStreakEvent.Progress;
			}

			foreach (INumberAcceptor numberAcceptor in eventRewardCostReferenceHelper.EnumerateReferencedInstances())
			{
				// Cost and max level come from the event description. Progress, scores and level
				// come from the item's current state.
				numberAcceptor.Number = playStreakEvent.Description.EventRewardCost;
			}

			foreach (INumberAcceptor numberAcceptor in scoresReferenceHelper.EnumerateReferencedInstances())
			{
				numberAcceptor.Number = playStreakEvent.ScoresCount;
			}

			foreach (INumberAcceptor numberAcceptor in levelReferenceHelper.EnumerateReferencedInstances())
			{
				numberAcceptor.Number = playStreakEvent.Level;
			}

			foreach (INumberAcceptor numberAcceptor in maxLevelReferenceHelper.EnumerateReferencedInstances())
			{
				numberAcceptor.Number = playStreakEvent.Description.MaxLevel;
			}
		}

		/// <summary>
		/// Safe to call repeatedly, because the field is cleared after unsubscribing.
		/// </summary>
		private void OnCleanState()
		{
			playStreakEventSubscription?.Unsubscribe();
			playStreakEventSubscription = null;
		}
		
		private readonly LimeReferenceHelper<Widget> showInfoOnClickReferenceHelper;
		
		/// <summary>
		/// Ссылка на виджет, при нажатии на который открывается информационное окно.
		///
		/// A reference to a widget, when clicked the widget, an information window will open.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на виджет, при нажатии на который открывается информационное окно.\n\nA reference to a widget, when clicked the widget, an information window will open.")]
		public LimeReferenceHelper<Widget> ShowInfoOnClickReference
		{
			get => showInfoOnClickReferenceHelper;
			// The helper field is readonly, so the setter copies the incoming value into the
			// existing helper instead of replacing it. The constructor therefore has to create
			// every helper before Yuzu assigns properties.
			set => showInfoOnClickReferenceHelper.SyncSetWith(value);
		}
		
		
		private readonly LimeReferenceHelper<INumberAcceptor> progressReferenceHelper;
		
		/// <summary>
		/// Ссылка на NumberAcceptorToFrameProgressComponent.
		/// Прогресс зависит от количества очков.
		///
		/// A reference to a NumberAcceptorToFrameProgressComponent.
		/// The progress of which depends on the scores.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на NumberAcceptorToFrameProgressComponent.\nПрогресс зависит от количества очков.\n\nA reference to a " +
		                  "NumberAcceptorToFrameProgressComponent.\nThe progress of which depends on the scores.")]
		public LimeReferenceHelper<INumberAcceptor> ProgressReference
		{
			get => progressReferenceHelper;
			set => progressReferenceHelper.SyncSetWith(value);
		}


		private readonly LimeReferenceHelper<INumberAcceptor> scoresReferenceHelper;
		
		/// <summary>
		/// Ссылка на INumberAcceptor. Для отображения количества баллов.
		///
		/// A reference to a INumberAcceptor. To display the number of scores.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на INumberAcceptor. Для отображения количества баллов.\n\nA reference to a INumberAcceptor. To display the number " +
		                  "of scores.")]
		public LimeReferenceHelper<INumberAcceptor> ScoresReference
		{
			get => scoresReferenceHelper;
			set => scoresReferenceHelper.SyncSetWith(value);
		}

		
		private readonly LimeReferenceHelper<INumberAcceptor> eventRewardCostReferenceHelper;
		
		/// <summary>
		/// Ссылка на INumberAcceptor. Для отображения максимального количства очков.
		///
		/// A reference to a INumberAcceptor. To display the max scores.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на INumberAcceptor. Для отображения максимального количства очков.\n\nA reference to a INumberAcceptor. To " +
		                  "display the max scores.")]
		public LimeReferenceHelper<INumberAcceptor> EventRewardCostReference
		{
			get => eventRewardCostReferenceHelper;
			set => eventRewardCostReferenceHelper.SyncSetWith(value);
		}
		
		
		private readonly LimeReferenceHelper<INumberAcceptor> levelReferenceHelper;
		
		/// <summary>
		/// Ссылка на INumberAcceptor. Для отображения номера уровня.
		///
		/// A reference to a INumberAcceptor. To display the number of level.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на INumberAcceptor. Для отображения номера уровня.\n\nA reference to a INumberAcceptor. To display the number " +
		                  "of level.")]
		public LimeReferenceHelper<INumberAcceptor> LevelReference
		{
			get => levelReferenceHelper;
			set => levelReferenceHelper.SyncSetWith(value);
		}
		
		
		private readonly LimeReferenceHelper<INumberAcceptor> maxLevelReferenceHelper;
		
		/// <summary>
		/// Ссылка на INumberAcceptor. Для отображения максимального уровня.
		///
		/// A reference to a INumberAcceptor. To display the max level.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на INumberAcceptor. Для отображения максимального уровня.\n\nA reference to a INumberAcceptor. To display " +
		                  "the max level.")]
		public LimeReferenceHelper<INumberAcceptor> MaxLevelReference
		{
			get => maxLevelReferenceHelper;
			set => maxLevelReferenceHelper.SyncSetWith(value);
		}

		public PlayStreakEventItemComponent()
		{
			// The strings are the default reference names each helper starts with until it is set
			// from data.
			showInfoOnClickReferenceHelper = new LimeReferenceHelper<Widget>(this, "Button");
			progressReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "ProgressBar");
			scoresReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Scores");
			eventRewardCostReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "EventRewardCost");
			levelReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Level");
			maxLevelReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "MaxLevel");
			// Runs after all helpers exist, so partial initialization can rely on them.
			CtorPartial();
		}

		/// <summary>
		/// Only external edits are locked. Internal edits of any property and external edits of
		/// other properties stay allowed.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) {
			if (!isExternal) {
				return false;
			}
			switch (propertyName) {
				case nameof(ShowInfoOnClickReference):
				case nameof(ProgressReference):
				case nameof(LevelReference):
				case nameof(MaxLevelReference):
				case nameof(ScoresReference):
				case nameof(EventRewardCostReference):
					return true;
			}
			return false;
		}
		
	}
}
