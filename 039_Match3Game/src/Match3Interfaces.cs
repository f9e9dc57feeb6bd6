/*
 * Declares the contracts the board code shares. These cover cell content that can be hit and can
 * be composed or decomposed per interaction layer, reservation of board positions under lock tags,
 * combo and level-play summaries, mesh effects and goal lookup. The board and host monitors expose
 * read-only state. Their Change methods hand a processor an editor interface whose members can be
 * written, and Subscribe and Unsubscribe register change callbacks.
 */
using Lime;
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game
{
	/// <summary>
	/// Content is keyed by an integer interaction layer. One TryDecompose overload pulls out the
	/// content of a single layer, and the other returns all the contents keyed by layer.
	/// </summary>
	public interface ICellContent : IDisposable, IEquatable<ICellContent>
	{
		/// <summary>
		/// The handler returns a bool, so each subscriber can report whether it accepts the hit.
		/// </summary>
		event CellContentHitHandler Hit;
		object KindId { get; }
		bool IsSolid { get; }
		bool TryCompose(int interactionLayer, ICellContent content);
		bool TryDecompose(int interactionLayer, out ICellContent decomposedContent);
		bool TryDecompose(out IReadOnlyDictionary<int, ICellContent> decomposedContents);
		/// <summary>
		/// CanHit takes only a damage reason, while TryHit takes the full hit.
		/// </summary>
		bool CanHit(DamageReason reason);
		bool TryHit(CellContentHit hit);
		void ResetDamage();
		bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra);
	}

	/// <summary>
	/// Reservations are tied to a lock tag. IsReservedBy checks for one particular tag, and Free
	/// takes the tag, so a release names the tag it frees.
	/// </summary>
	public interface ICellRaceResolver
	{
		bool IsReserved(IntVector2 position);
		bool IsReservedBy(IntVector2 position, ICellRaceLockTag lockTag);
		bool TryReserve(IntVector2 position, ICellRaceLockTag lockTag);
		/// <summary>
		/// This overload also takes a busy time in seconds as a float.
		/// </summary>
		bool TryReserve(IntVector2 position, float busyTime, ICellRaceLockTag lockTag);
		void Free(IntVector2 position, ICellRaceLockTag lockTag);
	}

	public interface IComboSummary
	{
		void AddCombo(int combo);
		void Clear();
		void Flush();
	}

	/// <summary>
	/// Effects can nest through AddEffect, RemoveEffect and SetParent. Duplicate returns an
	/// IConfluentMeshEffect.
	/// </summary>
	public interface IConfluentMeshEffect
	{
		void Start();
		void Reset();
		/// <summary>
		/// The offset mesh is passed by ref, so an implementation may replace the array itself as
		/// well as its entries.
		/// </summary>
		void Update(float delta, ref Vector2[,] offsetMesh);
		IntVector2 PreferredDetalizationOfConfluentMesh { get; }
		Color4 GetColor(Vector2 pos, IntVector2 indexCell);
		bool DoesPermitRenderTile(IntVector2 indexCell, bool isOverBoard);
		bool InterceptRelaxing(IntVector2 indexCell);
		void AddEffect(IConfluentMeshEffect effect);
		void RemoveEffect(IConfluentMeshEffect effect);
		void SetParent(ConfluentMesh parent);
		void AddIndexCell(IntVector2 index);
		IConfluentMeshEffect Duplicate();
	}

	public interface IGoalsResolver
	{
		/// <summary>
		/// The count is nullable, so callers must handle a missing value.
		/// </summary>
		int? GetGoalCountLeft(GoalType goalType);

		/// <summary>
		/// When isIncompleteOnly is true, the call asks only for goals not yet met.
		/// </summary>
		IEnumerable<GoalType> GetGoalTypes(bool isIncompleteOnly);
	}

	/// <summary>
	/// A mutable record of one level's play statistics. RuntimeChanged is a subscription helper,
	/// and ClearStats and Flush act on the record as a whole.
	/// </summary>
	public interface ILevelPlaySummary
	{
		SubscriptionHelper RuntimeChanged { get; }
		Match3FinishReasonFlags FinishReasonsDescription { get; set; }
		int FinishReasons { get; set; }
		int Score { get; set; }
		int OneTurnOrHammerToWin { get; set; }
		int Resource1Score { get; set; }
		int Resource2Score { get; set; }
		int Resource3Score { get; set; }
		int Marble1Score { get; set; }
		int Marble2Score { get; set; }
		int Marble3Score { get; set; }
		int Marble4Score { get; set; }
		int Marble5Score { get; set; }
		int CornerstoneScore { get; set; }
		int TileScore { get; set; }
		int TilesGoal { get; set; }
		int TurnsLeft { get; set; }
		int TotalMoves { get; set; }
		int TotalTime { get; set; }
		int TurnsUsed { get; set; }
		int AvailableMatchesAtStart { get; set; }
		int ElapsedTime { get; set; }
		int ShufflesCount { get; set; }
		int EarnedLinearBonuses { get; set; }
		int TotalSeenBonuses { get; set; }
		int UsedLineBonuses { get; set; }
		int UsedKiteBonuses { get; set; }
		int UsedBombBonuses { get; set; }
		int UsedLightningBonuses { get; set; }
		int EarnedBomb3x3Bonuses { get; set; }
		int EarnedLightningBonuses { get; set; }
		int UsedLightningOnLightningBonus { get; set; }
		int UsedLightningOnBonus { get; set; }
		int UsedBonusOnMarble { get; set; }
		int UsedBonusOnBonus { get; set; }
		int CheatsUsed { get; set; }
		string BoardState { get; set; }
		DateTimeOffset Timestamp { get; set; }
		int Influence { get; set; }
		int SummaryCounter { get; set; }
		int Attempt { get; set; }
		int Difficulty { get; set; }
		string LevelTitle { get; set; }
		int LevelTier { get; set; }
		Match3Result LevelResult { get; set; }
		int MovesScore { get; set; }
		string RemainingGoals { get; set; }
		Dictionary<string, int> RemainingGoalsCollection { get; set; }
		/// <summary>
		/// Keys are ordered pairs of ItemKind, so (A, B) and (B, A) are separate entries.
		/// </summary>
		Dictionary<ValueTuple<ItemKind, ItemKind>, int> UsedBonusesComboCollection { get; set; }
		Dictionary<PowerUpType, int> UsedPowerUpCollection { get; set; }
		Dictionary<string, int> UsedPrelevelBoostersCollection { get; set; }
		int EmergedHintsCount { get; set; }
		int UsedHintsCount { get; set; }
		int EarnedHorizontalLines { get; set; }
		int EarnedVerticalLines { get; set; }
		int EarnedKites { get; set; }
		int TotalResource1 { get; set; }
		int TotalResource2 { get; set; }
		int TotalResource3 { get; set; }
		int ExtraTurns { get; set; }
		int ExtraTurnsApplicationCount { get; set; }
		int LackOfMovesCount { get; set; }
		string InitialGoals { get; set; }
		string GoalCompletion { get; set; }
		int GoalCompletionPercent { get; set; }
		int TimeLeft { get; set; }
		int RealWorldElapsedTimeSeconds { get; set; }
		int GameClockElapsedTimeSeconds { get; set; }
		string DirectorStrategy { get; set; }
		string DirectorScenario { get; set; }
		bool HasSalt { get; set; }
		bool IsHard { get; set; }
		bool IsEnabled { get; set; }
		int RewardPoints { get; set; }

		void ClearStats();

		void Flush();

		void IncPowerUpTracker(PowerUpType powerUpType);

		void IncPrelevelBoosterTracker(BoostersSpawnDescription boostersSpawnType);

		/// <summary>
		/// The Inc methods take the same key types as the used power-up and bonus-combo
		/// collections, and a booster spawn description.
		/// </summary>
		void IncComboBonusTracker(ValueTuple<ItemKind, ItemKind> comboKey);
	}

	/// <summary>
	/// The properties are read-only views. Writes go through Change, whose processor receives the
	/// editor interface.
	/// </summary>
	public interface IMatch3BoardMonitor
	{
		IReadOnlyDictionary<GoalType, int> ResourceCount { get; }
		IReadOnlyDictionary<AdaptiveHintTargets, int> MissingBonusTimes { get; }
		int TurnsElapsed { get; }
		float TimeElapsedSec { get; }
		float TurnTimeElapsedSec { get; }
		int BoardPhase { get; }
		Match3HostController.State BoardState { get; }

		void Change(Action<IMatch3BoardMonitorEditor> processor);
		void Subscribe(Action onChanged);
		void Unsubscribe(Action onChanged);
	}

	/// <summary>
	/// The editor hides the base members with new: the dictionaries become writable Dictionary
	/// types and the scalar values gain setters. Code holding this type therefore sees the writable
	/// members, while code holding the base type sees only the read-only ones.
	/// </summary>
	public interface IMatch3BoardMonitorEditor : IMatch3BoardMonitor
	{
		new Dictionary<GoalType, int> ResourceCount { get; }
		new Dictionary<AdaptiveHintTargets, int> MissingBonusTimes { get; }
		new int TurnsElapsed { get; set; }
		new float TimeElapsedSec { get; set; }
		new float TurnTimeElapsedSec { get; set; }
		new int BoardPhase { get; set; }
		new Match3HostController.State BoardState { get; set; }
	}

	public interface IMatch3BoardMonitorContext
	{
		IMatch3BoardMonitor BoardMonitor { get; }
	}

	/// <summary>
	/// Follows the same pattern as the board monitor: read-only state, edits through Change, and
	/// callbacks through Subscribe and Unsubscribe.
	/// </summary>
	public interface IMatch3HostMonitor
	{
		int TurnsLeft { get; }

		bool IsOneHammerUsageToWin();

		void Change(Action<IMatch3HostMonitorEditor> processor);
		void Subscribe(Action onChanged);
		void Unsubscribe(Action onChanged);
	}
}
