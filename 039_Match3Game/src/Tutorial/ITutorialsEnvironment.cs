/*
 * Declares the shared vocabulary and board-access contract for tutorial code. TutorialType names
 * the tutorial steps, TipType names the tips, and ITutorialsEnvironment exposes board queries over
 * cells, goals, widgets and moves, along with setters that change how play behaves. The interface
 * holds no state of its own, so anything a tutorial reads or changes goes through the implementing
 * object. Some members pair by name, such as SqueezePlayToCells with UnsqueezePlay and
 * AddAllowedBonusesInSqueeze with ClearAllowedBonusesInSqueeze.
 */
using Match3.Game.Mechanics;
using System;
using System.Collections.Generic;
using Lime;

namespace Match3.Game.Tutorial
{
	/// <summary>
	/// Members have no explicit values, so each takes its position starting at zero. Inserting or
	/// reordering members shifts every later value, which matters anywhere these numbers are stored
	/// or compared.
	/// </summary>
	public enum TutorialType
	{
		TrashPack,
		ShovelActivate,
		ShovelUse,
		CrossHammerActivate,
		CrossHammerUse,
		SwapperActivate,
		SwapperSelect,
		SwapperUse,
		CustomSpawner,
		CrawlerAreaMatch,
		DropKB,
		CrawlerAreaInfo,
		WalkerMatch,
		WalkerInfo,
		CoverFoldSwipe,
		GravityCap,
		MapViewLoseLife,
		MapViewTwoAttempts,
		Portals,
		Chains,
		PlagueMatch,
		PlagueInfo,
		HardBrickMatch,
		HardBrickInfo,
		ShuffleBonus,
		AskForLifeLimit,
		Trash,
		LightningBonus,
		LightningBonusActivate,
		LineBonusHorizontal,
		LineBonusHorizontalActivate,
		ComboBonus,
		SurpriseBox,
		LineBonusVertical,
		Bubbles,
		LineBonusVerticalActivate,
		TwoLightningsBonus,
		OutOfMoves,
		BombBonusTShape,
		BombBonusTShapeActivate,
		BombBonusLShape,
		BombBonusLShapeActivate,
		AboutKite,
		KiteBonusMake,
		KiteBonusSwap,
		KiteBonusActivate,
		BrickSwipe,
		HiddenObject,
		Butter,
		ButterAgain,
		FirstTimeNextCityUnlocked,
		Goals,
		Match3Vertical,
		Match3,
		Galantine,
		MatchAround,
		LineBonusCrossActivate,
		MapViewFirstKb,
		Moves,
		Walker,
		KiteBonusMakeAgain,
		ColorBrick,
		KiteAndDrop,
		ScoreGoal,
		GoalsAgain,
		FirstGiftBoxAppearance,
		WindBonus,
		LightningBooster,
		ComboBooster,
		KitesBooster,
		LastGiftBoxAppearance,
		MapViewFirstResources,
		SlimeUFO,
		WindBonusPart2,
		DropGeneric,
		OfferReached,
		InfinityMarbleDamagerAction,
		InfinityMarbleDamagerInfo,
		BubblePack,
		LineBonusTapActivation,
		BombBonusSwapActivation,
		BrickInfo,
		InfinitySlices,
		HoodedQuadSlices,
		TrashInnateLevelOne,
		Pad,
		CoverFoldInfo,
		ColorQuadSlices,
		TrashInnateLevelTwo,
		HardQuadSlices,
		PadPack,
		HardTrash,
		SyncLinkedBrick,
		MarbleDamagerInfo,
		PadBoardGoal,
	}

	/// <summary>
	/// Holds a single member, ReplayLevelsTip, whose underlying value is zero.
	/// </summary>
	public enum TipType
	{
		ReplayLevelsTip
	}

	public interface ITutorialsEnvironment
	{
		Frame TutorialDialogFrame { get; }

		float MatchHighlightTime { get; }
		float RoomForHand { get; }
		IntVector2[] PrimeDirections { get; }

		bool IsFieldStatic { get; }
		bool IsFieldStatic2 { get; }

		/// <summary>
		/// Returns a bool and hands back two cell lists through out parameters. Because
		/// bonusSpawnResult defaults to null, callers that omit it pass null.
		/// </summary>
		bool CheckSwap(
			IntVector2 leftTop,
			bool horizontal,
			out List<IntVector2> matchCells,
			out List<IntVector2> swapCells,
			BonusSpawnResult bonusSpawnResult = null);

		/// <summary>
		/// Has the same parameter list as CheckSwap, so a caller can switch between the two without
		/// changing its arguments.
		/// </summary>
		bool CheckSwapBidirectional(
			IntVector2 leftTop,
			bool horizontal,
			out List<IntVector2> matchCells,
			out List<IntVector2> swapCells,
			BonusSpawnResult bonusSpawnResult = null);

		int GetGoalIndex(BoardGoal boardGoal);
		bool FindMatchToMakeBonus(ItemKind kind);

		/// <summary>
		/// This overload adds out results for match cells, swap cells and the found move.
		/// skipMatches defaults to 0 when not given.
		/// </summary>
		bool FindMatchToMakeBonus(
			ItemKind kind,
			out List<IntVector2> matchCells,
			out List<IntVector2> swapCells,
			out FoundMove foundMove,
			int skipMatches = 0);

		bool FindDoubleTapToActivateBonus(params ItemKind[] bonusTypes);
		/// <summary>
		/// bonusTypes is a params array, so any number of kinds can be passed; passing none
		/// delivers an empty array rather than null.
		/// </summary>
		bool FindDoubleTapToActivateBonus(out IntVector2 tapCell, int skip, params ItemKind[] bonusTypes);
		bool IsCellBlocked(Cell cell);
		bool IsBoardContainsMatchAround(IntVector2 position);
		List<IntVector2> GetMechanicsPositionBySelector(Func<IMechanic, bool> selector, bool currentAreaOnly);
		List<IntVector2> GetUnderlaysPositionBySelector(Func<IMechanic, bool> selector, bool currentAreaOnly);
		List<IntVector2> GetDecoratorsPositionBySelector(Func<IMechanic, bool> selector, bool currentAreaOnly);
		/// <summary>
		/// These three queries each take a TutorialType, and their optional state argument defaults
		/// to 0 when omitted.
		/// </summary>
		List<IntVector2> GetAdditionalHighlightedCells(TutorialType type, int state = 0);
		List<IntVector2> GetAdditionalActiveCells(TutorialType type, int state = 0);
		List<IntVector2> GetMainMatchCells(TutorialType type, int state = 0);
		List<IntVector2> GetCellsByKind(ItemKind kind);
		List<IntVector2> GetCellsAvailableAsKiteTarget(bool kiteWithButter);

		Highlight SelectFingerHighlight(IntVector2 fromCell, IntVector2 toCell);
		Vector2 GetCellsCenter(params IntVector2[] coords);
		Vector2 GetCellsCenterForSwap(params IntVector2[] coords);
		BoardGoal GetGoal(GoalType type);
		Widget GetGoalsWidget();
		Widget GetLimitsWidget();
		Widget FindButtonForPowerUp(PowerUpType type);
		/// <summary>
		/// Returns an IEnumerator&lt;object&gt; that the caller must step through to make progress.
		/// overPowerUpHint defaults to false and outDialog defaults to null.
		/// </summary>
		IEnumerator<object> ShowTutorial(TutorialData td, bool overPowerUpHint = false, TaskResult<ITutorialDialogHost> outDialog = null);
		IEnumerable<Item> EnumerateItems();
		IEnumerable<IntVector2> EnumerateBoardCoords();
		Cell GetCell(IntVector2 v);
		Cell GetCellSafely(IntVector2 v);
		Vector2 BoardCellPos(IntVector2 pos);
		List<FoundMove> FindAllMoves();
		Node CloneInplace(Node node);

		void MakePowerUpFree(PowerUpType type);
		void SetDisableParallelMoves(bool value);
		void SetAllowDoubleTapInSqueeze(bool value);
		void SetMatchTipTimer(float seconds);
		void SetMaximumPriority(SwapPriority priority);
		void SortSwapCells(IList<IntVector2> swapCells, IEnumerable<IntVector2> matchCells);
		Highlight SqueezePlayToCells(params IntVector2[] cells);
		void ReportFailed();
		void UnsqueezePlay();
		void AddAllowedBonusesInSqueeze(List<PowerUpType> bonuses);
		void ClearAllowedBonusesInSqueeze();
		/// <summary>
		/// Like ShowTutorial, this returns an enumerator, so nothing happens unless the caller
		/// iterates it.
		/// </summary>
		IEnumerator<object> FadeOutAndKill(Widget widget, float time);
	}
}
