/*
 * Extension point between the match-3 board and its host screen: lifecycle and closing hooks,
 * factories for summaries and a board monitor, power-up and booster data, life accounting, win and
 * lose flow, tutorial and dialog gating, and screen-state checks. The generic interface adds calls
 * that take the host's own Match3Context and return its booster and power-up contexts, and it is
 * tied to the Match3HostController built over the same three types.
 */
using System;
using System.Collections.Generic;
using Match3.Game.Common.Components;
using Lime;
using static Match3.Game.Scoremeter;
using Match3.Game.Common.Support;
using Match3.Game.Mechanics;
using Match3.Game.Tutorial;

namespace Match3.Game
{
	public interface IMatch3HostWidgetExtension
	{
		/// <summary>
		/// Two separate events mark the holder starting to close and having closed.
		/// </summary>
		event Action OnHolderClosing;
		event Action OnHolderClosed;
		bool IsExtraTurnsBonusesWithReward { get; }
		void OnCtorStarted();
		void OnClosing();
		/// <summary>
		/// Factories for objects the host supplies for each level.
		/// </summary>
		ILevelPlaySummary CreateLevelPlaySummary(LevelInfo levelInfo);
		IComboSummary CreateComboSummary();
		IMatch3BoardMonitor CreateBoardMonitor();
		/// <summary>
		/// Nullable, so the host can report that no free power-up exists.
		/// </summary>
		PowerUpType? GetFreePowerUp();
		string GetFreePowerUpId();
		IEnumerable<string> GetAvailablePowerUpsIds();
		IEnumerable<PowerUpType> GetPowerUpsTypes();
		bool GetHasSaltOnStart();
		void OnCellSelected(IPlayBoard board);
		void OnLevelCompleted(object sender, LevelCompleteArgs e);
		BoardTrashPeriodRatio GetCurrentBoardTrashPeriodRatio();
		int GetBoardVersion();
		void OnBoardCreated(IPlayBoard board);
		IExtension GetScoremeterExtension();
		void OnPowerUpUsed(PowerUpType powerUpType);
		bool IsTopmostVisible();
		bool IsTopmostGameScreen();
		bool IsTopDialog();
		bool IsPauseRequired();
		bool IsHideBoardRequired();
		void OnLoseConfirmed();
		void OnTurnMade();
		void OnTakeOneLife();
		/// <summary>
		/// Takes a life and reports in the same call whether none remain.
		/// </summary>
		bool OnTakeOneLifeAndIsNoMoreLives();
		void OnReturnOneLife();
		void OnUpdateLevelPlaySummaryIcon(ILevelPlaySummary levelPlaySummary);
		void OnUpdateLevelInfoIcon(string info);
		void OnWon();
		void OnWonCascade();
		bool IsWonCascadeAllowed();
		/// <summary>
		/// Returns a sequence the caller enumerates to run extra win-cascade steps.
		/// </summary>
		IEnumerable<object> OnAdditionalWinCascade();
		/// <summary>
		/// An enumerator, not an enumerable, so each call's result can be walked only once.
		/// </summary>
		IEnumerator<object> OnAdditionalGreetings();
		bool IsBonusesSpawnAllowed();
		bool IsSoupOfTheDayDialogAllowed();
		IEnumerable<object> ShowSoupOfTheDayDialog();
		void Close();
		List<BoostersSpawnDescription> GetInitialBoosters();
		bool IsScoremeterEnabled();
		bool IsLifeLoosingLockedByProgress();
		void OnHiddenObjectCollected(HiddenObject ho);
		void OnCornerStoneDropped(Item item);
		void OnWalkerCollectedAndAnimated(IWalker walker);
		bool IsGameProgressChangedDuringPlay();
		bool IsWinJingleAllowed();
		bool IsSkipCompliments();
		bool IsBoardDrawingDisabled();
		/// <summary>
		/// params lets callers pass one or several arguments without building an array.
		/// </summary>
		void OnItemKindCollected(params ItemKindCollectedEventArg[] itemArgs);
	}

	public interface IMatch3HostWidgetExtension<Match3Context, BoostersContext, PowerUpsContext>
		: IMatch3HostWidgetExtension
	{
		/// <summary>
		/// Gets the controller typed with the same three context parameters.
		/// </summary>
		void OnCtorStarting(Match3HostController<Match3Context, BoostersContext, PowerUpsContext> match3HostController);
		BoostersContext GetBoostersContext();
		PowerUpsContext GetPowerUpsContext();
		string GetCornerstonePrefix(Match3Context context);
		void OnReplaceCornerstoneTexture(IPlayBoard board, Match3Context context);
		bool IsKbTutorialAllowed(Match3Context context);
		bool IsTutorialByContextAllowed(Match3Context context, LevelInfo info, TutorialType tutorialType);
		Widget GetScoremeterRoot(Match3HostController<Match3Context, BoostersContext, PowerUpsContext> match3HostController);
		int GetScoremeterRandomSeed(Match3Context context);
		void OnPowerUpShowPurchaseDialog(Match3Context context, PowerUpType powerUpType, Action onSuccess);
		bool IsLevelToBeHardAllowed(Match3Context context);
		/// <summary>
		/// Returns nothing; results reach the caller only through the supplied callbacks.
		/// </summary>
		void ShowEndOfLimits(Match3Context context, EndOfLimitsReason dialogType, Action<int, bool> onOk, Action<PowerUpType> onPowerUpUpdated, Action onLose, EndOfLimitsDataContainer state, bool isLifeTaken, List<PowerUpType> availablePowerUps, Action<int> onSpend, Widget limitsWidget);
		void ShowLoseDialog(Match3Context context, LevelInfo levelInfo, bool bombExploded, bool loseLife, bool canUseBoosters, Action<bool> onDone);
		int GetLevelAttemptsCountBeforeThisLevelComplete(Match3Context context);
		void OnInitialSetupView(Match3Context context, Frame root);

		/// <summary>
		/// Nullable, so the host can give no custom factor.
		/// </summary>
		float? GetCustomFlyingAnimationSpeedFactor(Match3Context context);
		List<IMatch3EventReactionStrategy> GetReactionStrategies();
	}
}
