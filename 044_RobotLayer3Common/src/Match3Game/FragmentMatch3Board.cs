/*
 * Hosts a match-3 board inside a fragment: it loads the board frame from assets, builds the board
 * controller on first appearance, and acts as that controller's host extension. Most of its
 * answers to the controller are fixed values or calls into the game provider or the environment.
 * Board events (first turn, end of limits, lose confirmation, win cascade and final win) store
 * pending data and run a small state machine. Environment changes and added moves run that machine
 * again. Each state change is copied into a board state that outside code reads through
 * ExternalState. On each frame it manages keyboard focus on the board and raises a pause
 * notification whenever the board's paused flag flips.
 */
namespace Robot.Layer3.Common.Match3Game
{
    using Lime;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Yuzu;
    using Cyvinix.Core1.Common.Assets;
    using Cyvinix.Core1.Common.Utils;
    using Cyvinix.Core1.Common.CitronLifeCycle;
    using Cyvinix.Core2.Common.GameSystem;
    using Cyvinix.Core2.Common.ActivitiesSystem;
    using Match3.Game;
    using Match3.Game.Mechanics;
    using Match3.Game.Common.Components;
    using Match3.Game.Tutorial;
    using Match3.Game.Common;
    using Match3.Game.Common.Support;

    public class FragmentMatch3Board : Fragment, IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>, IMatch3HostWidgetExtension, Match3.Game.Scoremeter.IExtension, IContextSeeker, IPausableHost, Match3GameProvider.IEnvironment
    {
        /// <summary>
        /// Services the owning screen supplies. The fragment forwards purchase dialogs, exit,
        /// greetings and "front fragment" questions here, and reads the fail-confirmation,
        /// final-blast and pause flags from it on each state pass.
        /// </summary>
        public interface IEnvironment
        {
            event Action<int> MovesAdded;

            bool IsFailConfirmed { get; }

            bool IsFinalBlastAllowed { get; }

            bool IsPauseRequired { get; }

            void Subscribe(Action onChanged);

            void Unsubscribe(Action onChanged);

            void OnExitPerformed();

            DateTime GetStableTime();

            bool IsFrontFragment();

            void OnPowerUpShowPurchaseDialog(Match3.Game.PowerUpType powerUpType, Action onSuccess);

            IEnumerator<object> ShowGreetingsFragment();
        }

        /// <summary>
        /// Start options for the level; GetInitialBoosters reads the activated and additional
        /// boosters from StartParameters.
        /// </summary>
        public class Parameters
        {
            public readonly Match3StartParameters StartParameters;

            public Parameters(Match3StartParameters startParameters)
            {
                StartParameters = startParameters;
            }
        }

        /// <summary>
        /// Ready lasts until the first turn, then Active. Win becomes WinConfirmed once the final
        /// blast has finished. Fail returns to Ready when moves are added, or becomes FailConfirmed
        /// when the environment confirms the loss. FailConfirmed and WinConfirmed have no exit in
        /// ProcessStateInner.
        /// </summary>
        enum StateType
        {
            Ready,
            Active,
            Win,
            WinConfirmed,
            Fail,
            FailConfirmed,
        }

        /// <summary>
        /// Snapshot of the end-of-limits callbacks, kept until the Fail state resolves it. While
        /// one is held, the state machine treats the level as failed.
        /// </summary>
        private class FailStateData
        {
            public readonly Match3BoardContext Context;
            public readonly Match3.Game.EndOfLimitsReason DialogType;
            public readonly Action<int, bool> OnOk;
            public readonly Action<Match3.Game.PowerUpType> OnPowerUpUpdated;
            public readonly Action OnLose;
            public readonly Match3.Game.EndOfLimitsDataContainer State;
            public readonly bool IsLifeTaken;
            public readonly List<Match3.Game.PowerUpType> AvailablePowerUps;
            public readonly Action<int> OnSpend;

            public FailStateData(
                Match3BoardContext context,
                Match3.Game.EndOfLimitsReason dialogType,
                Action<int, bool> onOk,
                Action<Match3.Game.PowerUpType> onPowerUpUpdated,
                Action onLose,
                Match3.Game.EndOfLimitsDataContainer state,
                bool isLifeTaken,
                List<Match3.Game.PowerUpType> availablePowerUps,
                Action<int> onSpend)
            {
                Context = context;
                DialogType = dialogType;
                OnOk = onOk;
                OnPowerUpUpdated = onPowerUpUpdated;
                OnLose = onLose;
                State = state;
                IsLifeTaken = isLifeTaken;
                AvailablePowerUps = availablePowerUps;
                OnSpend = onSpend;
            }
        }

        /// <summary>
        /// Board state that StateChangedInner, OnTurnMade and SetExitRequired write into, for code
        /// outside the fragment to poll.
        /// </summary>
        public Match3Manager.BoardState ExternalState
        {
            get
            {
                return externalState;
            }
        }

        /// <summary>
        /// Set only by OnWon. In the Win state it is the signal to move on to WinConfirmed.
        /// </summary>
        public bool IsFinalBlastFinished { get; private set; }

        /// <summary>
        /// The board frame is loaded from this folder joined with the provider's custom board path,
        /// or with OriginalBoardPath when the provider returns null.
        /// </summary>
        private const string LegacyDataPath = "Group_Match3Game/Group_Legacy";
        private const string OriginalBoardPath = "Shell/GameScreenRE3";

        private readonly IEnvironment environment;
        private readonly Match3GameProvider gameProvider;
        private readonly Parameters parameters;
        private readonly Match3BoardContext match3BoardContext;
        private readonly Frame match3RawFrame;
        /// <summary>
        /// Null until the first OnWillAppear, so every member that reads it before then either
        /// checks for null or assumes that appearance has already happened.
        /// </summary>
        private Match3HostController<Match3BoardContext, Match3BoardContext, Match3BoardContext> match3HostController;

        private readonly StateHelper<StateType> stateHelper;
        /// <summary>
        /// A non-null value means an end-of-limits event is waiting. It is cleared only in the Fail
        /// branch of ProcessStateInner.
        /// </summary>
        private FailStateData failStateData;
        /// <summary>
        /// A non-null value means the level is won. It is passed on to ExternalState when the state
        /// becomes Win or WinConfirmed.
        /// </summary>
        private Match3WinParameters winStateData;
        private Match3Manager.BoardState externalState;
        /// <summary>
        /// Holds the last count reported by MovesAdded. Only the Fail branch reads it and resets it
        /// to zero, so a count that arrives in another state stays stored until the next Fail pass.
        /// </summary>
        private int movesAddedCount;
        private bool savedIsPauseRequired;
        /// <summary>
        /// Last paused value seen by OnUpdating, so pauseChanged fires only on a change and not on
        /// every frame.
        /// </summary>
        private bool previousIsBoardPaused;
        private bool isGreetingsShowed;
        private SubscriptionHelper pauseChanged;

        /// <summary>
        /// Raised from OnDisappeared: Closing before the base disappearance and Closed after it.
        /// The controller subscribes through the explicit IMatch3HostWidgetExtension events.
        /// </summary>
        private event Action Closing;
        private event Action Closed;

        private const string CornerstonesPath = "Group_Match3Game/Assets_Cornerstones/Sprites/";

        SubscriptionHelper IPausableHost.Changed { get { return pauseChanged; } }

        bool IPausableHost.IsPaused
        {
            get
            {
                // Reports not paused until the controller exists.
                return match3HostController?.Board.IsPaused ?? false;
            }
        }

        public FragmentMatch3Board(
            IEnvironment environment,
            Match3GameProvider gameProvider,
            Parameters parameters,
            int fragmentLayer)
            : base(fragmentLayer)
        {
            this.environment = environment;
            this.gameProvider = gameProvider;
            this.parameters = parameters;
            match3BoardContext = new Match3BoardContext(gameProvider);
            // Made in code, with no scene to size it, the fragment fills its activity, so the board
            // frame below does.
            Mode = PresentationMode.AlwaysFull;

            string customBoardPath = gameProvider.GetCustomBoardPath();
            string postfix = customBoardPath ?? OriginalBoardPath;
            // The asset is fetched synchronously, so the frame is attached and stretched to the
            // fragment before the controller is built on top of it in OnWillAppear.
            match3RawFrame = AssetsManager.Instance.GetSimpleSync<Frame>(System.IO.Path.Combine(LegacyDataPath, postfix)).Value;
            AddNode(match3RawFrame);
            match3RawFrame.ExpandToContainerWithAnchors();

            // Starts in Ready. ProcessStateInner decides transitions when the helper processes,
            // and StateChangedInner copies each new value into externalState.
            stateHelper = new StateHelper<StateType>(StateType.Ready, ProcessStateInner, StateChangedInner);

            pauseChanged = new BasicSubscriptionHelper("pauseChanged@FragmentMatch3Board");
        }

        /// <summary>
        /// Builds one progress entry per level goal, matched to the board goal of the same goal
        /// type. For example, goal A with a board goal at 5, not completed, gives (A, 5,
        /// NotComplete), and a goal with no board goal gives (goal, 0, NotComplete). Resource types
        /// that no board goal covers are then appended from the board monitor's counts.
        /// </summary>
        public Match3GoalItemProgressCollection GetGoalsProgress()
        {
            List<Match3GoalItemProgress> targetCompletions;

            // Before the board exists every level goal is reported at zero and not complete, and
            // no resource entries are added.
            if (match3HostController == null)
            {
                targetCompletions = gameProvider.LevelInfo.Goals.GetItems().Select(item => new Match3GoalItemProgress(item, 0, Match3GoalItemProgress.TargetType.NotComplete)).ToList();
                return new Match3GoalItemProgressCollection(targetCompletions);
            }

            // Records which resource goal types already appear through a level goal, so the loop
            // below does not add them a second time.
            HashSet<GoalType> containedResources = new HashSet<GoalType>();
            var boardGoals = match3HostController.Goals;
            targetCompletions = gameProvider.LevelInfo.Goals.GetItems()
                .Select(item =>
                {
                    var boardGoal = boardGoals.Find(goal => Match3GoalTypeManager.Instance.TryGetGoalType(goal.Type) == item.GoalType);
                    if (boardGoal != null)
                    {
                        containedResources.Add(boardGoal.Type);
                    }

                    return new Match3GoalItemProgress(item, boardGoal?.CurrentForView ?? 0, boardGoal != null && boardGoal.IsCompleted ? Match3GoalItemProgress.TargetType.Complete : Match3GoalItemProgress.TargetType.NotComplete);
                })
                .ToList();
            foreach (var goalType in GoalTypeGroups.Resources)
            {
                if (match3HostController == null)
                {
                    break;
                }

                if (containedResources.Contains(goalType))
                {
                    continue;
                }

                // A missing key leaves count at 0, so resource types the monitor has never counted
                // are skipped.
                gameProvider.BoardMonitor.ResourceCount.TryGetValue(goalType, out var count);

                if (count > 0)
                {
                    var goalTypeNew = Match3GoalTypeManager.Instance.TryGetGoalType(goalType);
                    // An extra resource uses its count as both target and progress and is marked
                    // Unnecessary. A count of 3, for example, gives a goal of 3 with progress 3.
                    targetCompletions.Add(new Match3GoalItemProgress(
                        new Match3GoalItem(count, goalTypeNew, Skinner.CreateDefault(goalType)),
                        count, Match3GoalItemProgress.TargetType.Unnecessary));
                }
            }

            return new Match3GoalItemProgressCollection(targetCompletions);
        }

        public void SetExitRequired()
        {
            externalState.IsExitRequired = true;
        }

        /// <summary>
        /// The controller is created once, on the first appearance, and later appearances reuse it.
        /// The provider is attached only after the controller exists, and UpdatePlaySummary depends
        /// on that order.
        /// </summary>
        protected override void OnWillAppear()
        {
            base.OnWillAppear();
            if (match3HostController == null)
            {
                LevelInfo levelInfo = gameProvider.LevelInfo.EnsureRawLevelInfo();
                match3HostController = new Match3HostController< Match3BoardContext, Match3BoardContext, Match3BoardContext>(match3RawFrame, match3BoardContext, match3BoardContext, this,
                    new[] { levelInfo }, gameProvider.AttemptsCount, true, gameProvider.LevelLabel, false);
                // The scoremeter is optional; when present it is seeded with the raw level's score
                // goal.
                match3HostController.GetScoremeter()?.Initialize(levelInfo.scoreGoal);
                gameProvider.OnAttachedToEnvironment(this);
            }
        }

        protected override void OnAppeared()
        {
            base.OnAppeared();

            // These subscriptions are paired with the unsubscribes in OnDisappeared, so
            // environment changes and added moves reach the state machine only while the fragment
            // is shown.
            environment.Subscribe(OnEnvironmentChanged);
            environment.MovesAdded += OnMovesAdded;
            // The frame is stretched again on every appearance, not only in the constructor.
            match3RawFrame.ExpandToContainerWithAnchors();
            match3RawFrame.SetFocus();
        }

        protected override void OnDisappeared()
        {
            match3RawFrame.RevokeFocus();

            environment.Unsubscribe(OnEnvironmentChanged);
            environment.MovesAdded -= OnMovesAdded;

            // Holder listeners see Closing while the fragment is still attached and Closed after
            // the base has finished disappearing.
            Closing?.Invoke();
            base.OnDisappeared();
            Closed?.Invoke();
        }

        protected override void OnUpdating(float delta)
        {
            // When the saved flag is false, focus goes back to the board frame unless the focused
            // widget is one that counts as in-game. When the flag is true, the frame gives up
            // focus instead.
            bool isPauseRequired = !savedIsPauseRequired;
            if (isPauseRequired)
            {
                if (Widget.Focused == null || !IsInGamePattern.IsInGame(Widget.Focused))
                {
                    if (!match3RawFrame.IsFocused())
                    {
                        match3RawFrame.SetFocus();
                    }
                }
            }
            else
            {
                if (match3RawFrame.IsFocused())
                {
                    match3RawFrame.RevokeFocus();
                }
            }

            // Edge detection: listeners are notified once per flip of the board's paused flag, not
            // on every frame.
            bool isBoardPaused = match3HostController?.Board.IsPaused ?? false;
            if (isBoardPaused != previousIsBoardPaused)
            {
                previousIsBoardPaused = isBoardPaused;
                pauseChanged.Notify();
            }

            base.OnUpdating(delta);
        }

        /// <summary>
        /// The value replaces any earlier one rather than adding to it, and then the state is
        /// reprocessed so a Fail state can resume.
        /// </summary>
        private void OnMovesAdded(int count)
        {
            movesAddedCount = count;
            stateHelper.ProcessState();
        }

        /// <summary>
        /// Ready and Active both show as Normal, and Fail and FailConfirmed both show as Fail. Only
        /// the win states also publish the win parameters.
        /// </summary>
        private void StateChangedInner(StateType newValue, StateType oldValue)
        {
            switch (newValue)
            {
                case StateType.Ready:
                case StateType.Active:
                    externalState.Phase = Match3Manager.BoardState.PhaseType.Normal;
                    break;

                case StateType.Fail:
                case StateType.FailConfirmed:
                    externalState.Phase = Match3Manager.BoardState.PhaseType.Fail;
                    break;

                case StateType.Win:
                    externalState.WinParameters = winStateData;
                    externalState.Phase = Match3Manager.BoardState.PhaseType.Win;
                    break;

                case StateType.WinConfirmed:
                    externalState.WinParameters = winStateData;
                    externalState.Phase = Match3Manager.BoardState.PhaseType.WinConfirmed;
                    break;
            }
        }

        /// <summary>
        /// One pass makes at most one transition from the current value. A Ready board whose first
        /// move is made becomes Active in that pass, so any waiting fail or win data is handled on
        /// a later pass. Fail data is checked before win data.
        /// </summary>
        private void ProcessStateInner()
        {
            switch (stateHelper.Value)
            {
                case StateType.Ready:
                case StateType.Active:
                    if (stateHelper.Value == StateType.Ready && externalState.IsMoveMade)
                    {
                        stateHelper.Value = StateType.Active;
                    }
                    else if (failStateData != null)
                    {
                        stateHelper.Value = StateType.Fail;
                    }
                    else if (winStateData != null)
                    {
                        stateHelper.Value = StateType.Win;
                    }

                    break;

                case StateType.Fail:
                    // Added moves resume play. The board's OnOk receives the count with false, the
                    // pending fail is dropped, the provider is told, and the state goes back to
                    // Ready.
                    if (movesAddedCount > 0)
                    {
                        failStateData.OnOk?.Invoke(movesAddedCount, false);
                        movesAddedCount = 0;
                        failStateData = null;
                        gameProvider.NotifyMovesReplenished();
                        stateHelper.Value = StateType.Ready;
                    }
                    else if (environment.IsFailConfirmed)
                    {
                        failStateData.OnLose?.Invoke();
                        failStateData = null;
                        stateHelper.Value = StateType.FailConfirmed;
                    }

                    break;

                case StateType.Win:
                    // Win waits here until OnWon reports the final blast finished. A cascade alone
                    // does not confirm the win.
                    if (IsFinalBlastFinished)
                    {
                        stateHelper.Value = StateType.WinConfirmed;
                    }

                    break;
            }
        }

        /// <summary>
        /// Any environment change reruns the state machine, because the fail-confirmation flag is
        /// read from the environment.
        /// </summary>
        private void OnEnvironmentChanged()
        {
            stateHelper.ProcessState();
        }

        event Action IMatch3HostWidgetExtension.OnHolderClosing
        {
            add
            {
                Closing += value;
            }

            remove
            {
                Closing -= value;
            }
        }

        event Action IMatch3HostWidgetExtension.OnHolderClosed
        {
            add
            {
                Closed += value;
            }

            remove
            {
                Closed -= value;
            }
        }

        bool IMatch3HostWidgetExtension.IsExtraTurnsBonusesWithReward
        {
            get
            {
                return gameProvider.IsExtraTurnsBonusesWithReward;
            }
        }

        void IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.OnCtorStarting(Match3HostController<Match3BoardContext, Match3BoardContext, Match3BoardContext> match3HostController)
        {
        }

        void IMatch3HostWidgetExtension.OnCtorStarted()
        {
        }

        void IMatch3HostWidgetExtension.OnClosing()
        {
        }

        ILevelPlaySummary IMatch3HostWidgetExtension.CreateLevelPlaySummary(LevelInfo levelInfo)
        {
            return gameProvider.LevelPlaySummary;
        }

        IComboSummary IMatch3HostWidgetExtension.CreateComboSummary()
        {
            return new Match3DummyComboSummary();
        }

        public IMatch3BoardMonitor CreateBoardMonitor()
        {
            return gameProvider.BoardMonitor;
        }

        protected override void OnBackButtonPressed(BackButtonEventArgs eventArgs)
        {
            // Back is always consumed here, and the environment decides how to exit.
            eventArgs.Handled = true;
            environment.OnExitPerformed();
        }

        string IMatch3HostWidgetExtension.GetFreePowerUpId()
        {
            // Returns the id of the first registered power-up type whose free conditions pass when
            // checked against the board frame's nodes, or null when none pass.
            return Match3PowerUpTypesManager.Instance.GetPowerUpTypes().FirstOrDefault(type => type.IsFreeConditions != null && type.IsFreeConditions.CheckImmediately(new DefaultNodesContextSeeker(match3RawFrame)))?.Id;
        }

        IEnumerable<string> IMatch3HostWidgetExtension.GetAvailablePowerUpsIds()
        {
            // Types with no available conditions count as unavailable. The result is built into a
            // list, so it reflects the conditions at the moment of the call.
            return Match3PowerUpTypesManager.Instance.GetPowerUpTypes().Where(powerUpType =>
            {
                return powerUpType != null && powerUpType.AvailableConditions != null && powerUpType.AvailableConditions.CheckImmediately(new DefaultNodesContextSeeker(match3RawFrame));
            }).Select(p => p.Id).ToList();
        }


        IEnumerable<Match3.Game.PowerUpType> IMatch3HostWidgetExtension.GetPowerUpsTypes()
        {
            // Keeps one entry per registered type. Types with no legacy type appear as -1 cast to
            // the enum.
            return Match3PowerUpTypesManager.Instance.GetPowerUpTypes().Select(p => p.LegacyType ?? (Match3.Game.PowerUpType)(-1));
        }

        Match3.Game.PowerUpType? IMatch3HostWidgetExtension.GetFreePowerUp()
        {
            // Same test as GetFreePowerUpId, but returns the legacy type. The result is null when
            // no type qualifies or the first qualifying type has no legacy type.
            return Match3PowerUpTypesManager.Instance.GetPowerUpTypes().FirstOrDefault(type => type.IsFreeConditions != null && type.IsFreeConditions.CheckImmediately(new DefaultNodesContextSeeker(match3RawFrame)))?.LegacyType;
        }

        Match3BoardContext IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetBoostersContext()
        {
            return match3BoardContext;
        }

        Match3BoardContext IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetPowerUpsContext()
        {
            return match3BoardContext;
        }

        bool IMatch3HostWidgetExtension.GetHasSaltOnStart()
        {
            return false;
        }

        void IMatch3HostWidgetExtension.OnCellSelected(IPlayBoard board)
        {
        }

        public void OnLevelCompleted(object sender, LevelCompleteArgs e)
        {
        }

        BoardTrashPeriodRatio IMatch3HostWidgetExtension.GetCurrentBoardTrashPeriodRatio()
        {
            return null;
        }

        int IMatch3HostWidgetExtension.GetBoardVersion()
        {
            return default;
        }

        void IMatch3HostWidgetExtension.OnBoardCreated(IPlayBoard board)
        {
        }

        string IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetCornerstonePrefix(Match3BoardContext context)
        {
            return CornerstonesPath;
        }

        bool IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.IsKbTutorialAllowed(Match3BoardContext context)
        {
            return false;
        }

        bool IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.IsTutorialByContextAllowed(Match3BoardContext context, LevelInfo info, TutorialType tutorialType)
        {
            return false;
        }

        Widget IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetScoremeterRoot(Match3HostController<Match3BoardContext, Match3BoardContext, Match3BoardContext> match3HostController)
        {
            // Looks for a node named "Scoremeter" under this fragment and yields null when none is
            // found.
            return TryFindNode("Scoremeter")?.AsWidget;
        }

        Match3.Game.Scoremeter.IExtension IMatch3HostWidgetExtension.GetScoremeterExtension()
        {
            return this;
        }

        void IMatch3HostWidgetExtension.OnPowerUpUsed(Match3.Game.PowerUpType powerUpType)
        {
        }

        void IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.OnPowerUpShowPurchaseDialog(
            Match3BoardContext context,
            Match3.Game.PowerUpType powerUpType,
            Action onSuccess)
        {
            // This checks the Context member, not the context parameter. When it is null the
            // purchase is treated as successful and no dialog is shown.
            if (Context == null)
            {
                onSuccess?.Invoke();
            }
            else
            {
                environment.OnPowerUpShowPurchaseDialog(powerUpType, onSuccess);
            }
        }

        /// <summary>
        /// The same environment answer serves as topmost-visible, topmost-screen and top-dialog.
        /// </summary>
        bool IMatch3HostWidgetExtension.IsTopmostVisible()
        {
            return environment.IsFrontFragment();
        }

        bool IMatch3HostWidgetExtension.IsTopmostGameScreen()
        {
            return environment.IsFrontFragment();
        }

        bool IMatch3HostWidgetExtension.IsTopDialog()
        {
            return environment.IsFrontFragment();
        }

        bool IMatch3HostWidgetExtension.IsPauseRequired()
        {
            return environment.IsPauseRequired;
        }

        bool IMatch3HostWidgetExtension.IsHideBoardRequired()
        {
            return false;
        }

        bool IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.IsLevelToBeHardAllowed(Match3BoardContext context)
        {
            return true;
        }

        /// <summary>
        /// Only the first turn changes anything. It marks the move in the board state and lets a
        /// Ready board become Active.
        /// </summary>
        void IMatch3HostWidgetExtension.OnTurnMade()
        {
            if (!externalState.IsMoveMade)
            {
                externalState.IsMoveMade = true;
                stateHelper.ProcessState();
            }
        }

        void IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.ShowEndOfLimits(
            Match3BoardContext context,
            Match3.Game.EndOfLimitsReason dialogType,
            Action<int, bool> onOk,
            Action<Match3.Game.PowerUpType> onPowerUpUpdated,
            Action onLose,
            Match3.Game.EndOfLimitsDataContainer state,
            bool isLifeTaken,
            List<Match3.Game.PowerUpType> availablePowerUps,
            Action<int> onSpend,
            Widget limitsWidget)
        {
            // Only the first report is kept while a fail is pending. Later calls are ignored until
            // the Fail branch clears the data, and limitsWidget is not used.
            if (failStateData == null)
            {
                failStateData = new FailStateData(
                    context,
                    dialogType,
                    onOk,
                    onPowerUpUpdated,
                    onLose,
                    state,
                    isLifeTaken,
                    availablePowerUps,
                    onSpend);
                stateHelper.ProcessState();
            }
        }

        void IMatch3HostWidgetExtension.OnLoseConfirmed()
        {
            if (failStateData == null)
            {
                // A lose reported without an end-of-limits dialog gets empty callbacks, so the
                // Fail branch can invoke OnOk and OnLose without null checks having any effect.
                failStateData = new FailStateData(
                    match3BoardContext,
                    Match3.Game.EndOfLimitsReason.Unknown,
                    (i, b) => { },
                    type => { },
                    () => { },
                    new Match3.Game.EndOfLimitsDataContainer(),
                    false,
                    new List<Match3.Game.PowerUpType>(),
                    i => { });
                stateHelper.ProcessState();
            }
        }

        void IMatch3HostWidgetExtension.OnTakeOneLife()
        {
        }

        bool IMatch3HostWidgetExtension.OnTakeOneLifeAndIsNoMoreLives()
        {
            return false;
        }

        void IMatch3HostWidgetExtension.OnReturnOneLife()
        {
        }

        void IMatch3HostWidgetExtension.OnUpdateLevelPlaySummaryIcon(ILevelPlaySummary levelPlaySummary)
        {
        }

        void IMatch3HostWidgetExtension.OnUpdateLevelInfoIcon(string info)
        {
        }

        /// <summary>
        /// The final blast is marked finished before processing, so a board already in Win moves
        /// straight to WinConfirmed. A board with no win data first records it and enters Win.
        /// </summary>
        void IMatch3HostWidgetExtension.OnWon()
        {
            IsFinalBlastFinished = true;

            if (winStateData == null)
            {
                winStateData = new Match3WinParameters();
                stateHelper.ProcessState();
            }
            else
            {
                stateHelper.ProcessState();
            }
        }

        /// <summary>
        /// A cascade records the win without finishing the final blast, so the state stops at Win
        /// until OnWon arrives.
        /// </summary>
        void IMatch3HostWidgetExtension.OnWonCascade()
        {
            if (winStateData == null)
            {
                winStateData = new Match3WinParameters();
                stateHelper.ProcessState();
            }
        }

        bool IMatch3HostWidgetExtension.IsWonCascadeAllowed()
        {
            return environment.IsFinalBlastAllowed;
        }

        /// <summary>
        /// The flag is set only when the caller resumes this iterator after the yielded greetings
        /// routine. Bonus spawning stays blocked until then.
        /// </summary>
        IEnumerator<object> IMatch3HostWidgetExtension.OnAdditionalGreetings()
        {
            yield return environment.ShowGreetingsFragment();
            isGreetingsShowed = true;
        }

        bool IMatch3HostWidgetExtension.IsBonusesSpawnAllowed()
        {
            return isGreetingsShowed;
        }

        bool IMatch3HostWidgetExtension.IsSoupOfTheDayDialogAllowed()
        {
            return false;
        }

        IEnumerable<object> IMatch3HostWidgetExtension.ShowSoupOfTheDayDialog()
        {
            yield break;
        }

        void IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.ShowLoseDialog(
            Match3BoardContext context,
            LevelInfo levelInfo,
            bool bombExploded,
            bool loseLife,
            bool canUseBoosters,
            Action<bool> onDone)
        {
            // No lose dialog is shown; the callback is answered false at once.
            onDone?.Invoke(false);
        }

        void IMatch3HostWidgetExtension.Close()
        {
            // Closing the holder removes the fragment from its activity, which in turn leads to
            // OnDisappeared raising Closing and Closed.
            RemoveFromActivity();
        }

        int IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetLevelAttemptsCountBeforeThisLevelComplete(Match3BoardContext context)
        {
            return gameProvider.AttemptsCount;
        }

        List<BoostersSpawnDescription> IMatch3HostWidgetExtension.GetInitialBoosters()
        {
            var result = new List<(BoostersSpawnDescription description, int priority)>();

            // Activated boosters contribute a clone of their spawn description, while additional
            // boosters are added as they are. Entries without a description are skipped.
            foreach (Match3PrelevelBoosterType type in parameters.StartParameters.EnumerateActivatedBoosters())
            {
                if (type.BoostersSpawnDescription != null)
                {
                    result.Add((type.BoostersSpawnDescription.Clone(false), type.SpawnPriority));
                }
            }

            foreach (var additional in parameters.StartParameters.EnumerateAdditionalBoosters())
            {
                if (additional.BoostersSpawnDescription != null)
                {
                    result.Add((additional.BoostersSpawnDescription, additional.SpawnPriority));
                }
            }

            // Sorts by priority, highest first: priorities 1, 5 and 3 end up as 5, 3, 1. List.Sort
            // is not stable, so entries with equal priority may come out in any order.
            result.Sort((description1, description2) => description2.priority.CompareTo(description1.priority));

            return result.Select(tuple => tuple.description).ToList();
        }

        IEnumerable<Match3.Game.Scoremeter.ITarget> Match3.Game.Scoremeter.IExtension.EnumerateTargets()
        {
            return Enumerable.Empty<Match3.Game.Scoremeter.ITarget>();
        }

        Match3.Game.Scoremeter.ITarget Match3.Game.Scoremeter.IExtension.CreateFakeTarget(int score, int avatar)
        {
            // The avatar argument is not used; the target carries only the score.
            return new Match3DummyFakeScoremeterTarget(score);
        }

        void Match3.Game.Scoremeter.IExtension.AddDebugVisualizationToWidget(Widget widget)
        {
        }

        void Match3.Game.Scoremeter.IExtension.RemoveDebugVisualizationFromWidget(Widget widget)
        {
        }

        DateTime Match3.Game.Scoremeter.IExtension.GetStableTime()
        {
            return environment.GetStableTime();
        }

        IEnumerable<object> IMatch3HostWidgetExtension.OnAdditionalWinCascade()
        {
            yield break;
        }

        bool IMatch3HostWidgetExtension.IsScoremeterEnabled()
        {
            return true;
        }

        bool IMatch3HostWidgetExtension.IsLifeLoosingLockedByProgress()
        {
            return false;
        }

        void IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.OnInitialSetupView(Match3BoardContext context, Frame root)
        {
        }

        float? IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetCustomFlyingAnimationSpeedFactor(Match3BoardContext context)
        {
            return default;
        }

        List<IMatch3EventReactionStrategy> IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetReactionStrategies()
        {
            // The strategies are taken from the provider's metadata each time this is called.
            return gameProvider.MetadataProvider.EnumerateMeta<IMatch3EventReactionStrategy>().ToList();
        }

        void IMatch3HostWidgetExtension.OnHiddenObjectCollected(Match3.Game.HiddenObject ho)
        {
        }

        void IMatch3HostWidgetExtension.OnCornerStoneDropped(Match3.Game.Item item)
        {
        }

        void IMatch3HostWidgetExtension.OnWalkerCollectedAndAnimated(IWalker walker)
        {
        }

        bool IMatch3HostWidgetExtension.IsGameProgressChangedDuringPlay()
        {
            return false;
        }

        bool IMatch3HostWidgetExtension.IsWinJingleAllowed()
        {
            return true;
        }

        bool IMatch3HostWidgetExtension.IsSkipCompliments()
        {
            return gameProvider.IsSkipCompliments();
        }

        bool IMatch3HostWidgetExtension.IsBoardDrawingDisabled()
        {
            return gameProvider.IsBoardDrawingDisabled();
        }

        void IMatch3HostWidgetExtension.OnItemKindCollected(params ItemKindCollectedEventArg[] itemArgs)
        {
            // Each collected item is forwarded to the provider in the order it was given.
            foreach (var itemArg in itemArgs)
            {
                gameProvider.OnMatch3ItemKindCollected(itemArg);
            }
        }

        bool Match3.Game.Scoremeter.IExtension.IsEnabled()
        {
            return true;
        }

        bool Match3.Game.Scoremeter.IExtension.IsPortraitOrientation()
        {
            return Game.Window.IsOrientationPortrait();
        }

        void IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.OnReplaceCornerstoneTexture(IPlayBoard board, Match3BoardContext context)
        {
        }

        int IMatch3HostWidgetExtension<Match3BoardContext, Match3BoardContext, Match3BoardContext>.GetScoremeterRandomSeed(Match3BoardContext context)
        {
            // The seed comes from the level label's hash, so the same label object always yields
            // the same seed.
            return gameProvider.LevelLabel.GetHashCode();
        }

        void Match3GameProvider.IEnvironment.UpdatePlaySummary()
        {
            // Needs the controller, which exists only after the first OnWillAppear.
            match3HostController.UpdateLevelPlaySummary(true);
        }

        /// <summary>
        /// Looks in the host controller, then the game provider, then this fragment's nodes, then
        /// the base lookup, and returns the first match. The same analyzedObjects set is passed to
        /// every step, and default is returned when nothing matches.
        /// </summary>
        C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
        {
            C context;
            if (ContextSeeker.AnalyzeObject(match3HostController, predicate, analyzedObjects, out context))
                return context;
            if (ContextSeeker.AnalyzeObject(gameProvider, predicate, analyzedObjects, out context))
                return context;

            context = new DefaultNodesContextSeeker(this).FindContext<C>(predicate, analyzedObjects);
            if (context != null)
                return context;

            context = base.BaseFindContext<C>(predicate, analyzedObjects);
            if (context != null)
                return context;

            return default;
        }
    }
}
