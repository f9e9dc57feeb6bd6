using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.Tournament
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Tournament Event/")]
	[TangerineTooltip("Компонент необходим для отображения всех возможных параметров TournamentManager.\n\nThe component is needed to display all possible TournamentManager parameters.")]
	public partial class TournamentEventComponent : CyvinixComponent<TournamentEventComponent>, IPropertyLocker
	{
		/// <summary>
		/// FillState sets it and OnUpdate reads it; while it is false, OnUpdate writes nothing to
		/// the bound timer and level targets.
		/// </summary>
		private bool updateRequired;

		/// <summary>
		/// Created in CtorPartial and started or stopped by OnInGameOwnerChanged.
		/// </summary>
		private FillStateHelper fillStateHelper;

		/// <summary>
		/// Released and cleared in OnCleanState.
		/// </summary>
		private ISubscription tournamentEventSubscription;

		/// <summary>
		/// Bound targets that receive the active tournament's remaining seconds on each update.
		/// </summary>
		private readonly LimeReferenceHelper<INumberAcceptor> timerReferenceHelper;
		/// <summary>
		/// Bound targets that receive TournamentManager.Instance.NextLevelNumber on each update.
		/// </summary>
		private readonly LimeReferenceHelper<INumberAcceptor> levelReferenceHelper;
		private readonly LimeReferenceHelper<Widget> showInfoOnClickReferenceHelper;
		private readonly LimeReferenceHelper<Widget> showEventScreenOnClickReferenceHelper;
		private readonly LimeReferenceHelper<Widget> claimRewardOnClickReferenceHelper;
		private readonly LimeReferenceHelper<Widget> startLevelOnClickReference;

		protected override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);

			if (!updateRequired)
			{
				return;
			}
			
			foreach (var numberAcceptor in timerReferenceHelper.EnumerateReferencedInstances())
			{
				// With no active tournament the timers receive 0; otherwise they receive the whole
				// remaining time in seconds. Example: 1 h 30 min left gives 5400.
				numberAcceptor.Number = TournamentManager.Instance.ActiveTournament?.Info.TimeLeft.TotalSeconds ?? 0;
			}

			// Read once per update and then written to every level target.
			var levelNumber = TournamentManager.Instance.NextLevelNumber;
			
			foreach (var numberAcceptor in levelReferenceHelper.EnumerateReferencedInstances())
			{
				numberAcceptor.Number = levelNumber;
			}
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// Comparing with true treats a null Owner as not in game, so losing the owner stops
			// the helper.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();

				return;
			}

			fillStateHelper.Stop();
		}

		private void FillState(bool animated)
		{
			// With no active tournament, updateRequired is left as it was.
			if (TournamentManager.Instance.ActiveTournament == null)
			{
				return;
			}

			// Per-frame updating runs only when at least one timer or level target is bound, since
			// OnUpdate writes both.
			updateRequired = timerReferenceHelper.EnumerateReferencedInstances().Any()
				|| levelReferenceHelper.EnumerateReferencedInstances().Any();
		}

		private void OnCleanState()
		{
			tournamentEventSubscription?.Unsubscribe();
			tournamentEventSubscription = null;
		}

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> TimerReference
		{
			get => timerReferenceHelper;
			// The helper field is readonly, so the deserialized value goes to SyncSetWith on the
			// existing instance instead of replacing it; the Resetup click bindings made in
			// CtorPartial belong to that instance.
			set => timerReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> LevelReference
		{
			get => levelReferenceHelper;
			set => levelReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на виджет, при нажатии на который открывается информационное окно.\n\nA reference to a widget, when clicked the widget, an information window will open.")]
		public LimeReferenceHelper<Widget> ShowInfoOnClickReference
		{
			get => showInfoOnClickReferenceHelper;
			set => showInfoOnClickReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на виджет, при нажатии на который открывается главное окно ивента.\n\nA reference to a widget, when clicked the widget, main event window will open.")]
		public LimeReferenceHelper<Widget> ShowEventScreenOnClickReference
		{
			get => showEventScreenOnClickReferenceHelper;
			set => showEventScreenOnClickReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на виджет, при нажатии на который систепа попробует выдать пользователю награду за турнир.\n\nA reference to a widget, when clicked the widget, an reward window will open.")]
		public LimeReferenceHelper<Widget> ClaimRewardOnClickReference
		{
			get => claimRewardOnClickReferenceHelper;
			set => claimRewardOnClickReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[System.Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на виджет, при нажатии на который открывается следующий уровень турнира.\n\nA reference to a widget, when clicked the widget, next tournament level will started.")]
		public LimeReferenceHelper<Widget> StartLevelOnClickReference
		{
			get => startLevelOnClickReference;
			set => startLevelOnClickReference.SyncSetWith(value);
		}

		public TournamentEventComponent()
		{
			// Each helper gets a default target path relative to this component, such as "Timer"
			// here or "PlayButton" for the start-level button.
			timerReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
				this,
				"Timer",
				ReferenceTargetPathTypeEnum.Relative, 
				false,
				true,
				"");
			
			levelReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
				this,
				"@LevelNumber",
				ReferenceTargetPathTypeEnum.Relative, 
				false,
				true,
				"LevelNumber");

			showInfoOnClickReferenceHelper = new LimeReferenceHelper<Widget>(
				this,
				"InfoButton",
				ReferenceTargetPathTypeEnum.Relative,
				false,
				false,
				null);
			
			showEventScreenOnClickReferenceHelper = new LimeReferenceHelper<Widget>(
				this,
				"Button",
				ReferenceTargetPathTypeEnum.Relative,
				false,
				false,
				null);
			
			claimRewardOnClickReferenceHelper = new LimeReferenceHelper<Widget>(
				this,
				"ClaimRewardButton",
				ReferenceTargetPathTypeEnum.Relative,
				false,
				false,
				null);
			
			startLevelOnClickReference = new LimeReferenceHelper<Widget>(
				this,
				"PlayButton",
				ReferenceTargetPathTypeEnum.Relative,
				false,
				false,
				null);
			
			// Must run after every helper exists, because CtorPartial calls Resetup on them.
			CtorPartial();
		}
		
		public bool IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Internal requests never lock; external ones lock only the six reference properties.
			// Example: ("TimerReference", true) gives true, ("TimerReference", false) gives false,
			// and any other name with true gives false.
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(TimerReference):
				case nameof(LevelReference):
				case nameof(ShowInfoOnClickReference):
				case nameof(ShowEventScreenOnClickReference):
				case nameof(ClaimRewardOnClickReference):
				case nameof(StartLevelOnClickReference):
					return true;
			}

			return false;
		}
		
		// Partial Methods

		partial void CtorPartial();

		partial void CtorPartial()
		{
			// Built here and not in a field initializer, because it takes the instance methods
			// FillState and OnCleanState, which a field initializer can't reference.
			fillStateHelper = new FillStateHelper(false, true, false, FillState, OnStartState, OnCleanState);

			// In each Resetup pair the first lambda adds a click handler and the second removes
			// the same method group, which compares equal, so detaching leaves no handler on the
			// widget.
			showInfoOnClickReferenceHelper.Resetup(widget =>
				{
					widget.Clicked += TournamentManager.Instance.ShowEventInfo;
				},
				widget =>
				{
					widget.Clicked -= TournamentManager.Instance.ShowEventInfo;
				}
			);
			
			showEventScreenOnClickReferenceHelper.Resetup(widget =>
				{
					widget.Clicked += TournamentManager.Instance.OpenEventScreen;
				}, 
				widget =>
				{
					widget.Clicked -= TournamentManager.Instance.OpenEventScreen;
				}
			);
			
			// ClaimReward runs on every click; whether a reward is actually granted is decided
			// inside TournamentManager.
			claimRewardOnClickReferenceHelper.Resetup(widget =>
				{
					widget.Clicked += TournamentManager.Instance.ClaimReward;
				},
				widget =>
				{
					widget.Clicked -= TournamentManager.Instance.ClaimReward;
				}
			);
			
			// The play button calls TryStartNextLevel, the same manager that supplies
			// NextLevelNumber to the level targets.
			startLevelOnClickReference.Resetup(widget =>
				{
					widget.Clicked += TournamentManager.Instance.TryStartNextLevel;
				},
				widget =>
				{
					widget.Clicked -= TournamentManager.Instance.TryStartNextLevel;
				}
			);
		}
	}
}
