/*
 * Acts as a single process-wide access point through which the match-3 core reads its
 * configuration, render layers, test and runtime flags, audio, tutorials and per-player
 * statistics, without knowing which host supplies them. Every member forwards to an
 * `IExtensionProvider` that the host assigns through `ExtensionProvider` before first use, so the
 * host owns all state and this class holds none of its own. Only `GetPathToDataResource` and the
 * collected-item counters add logic of their own; everything else is a direct pass-through. The
 * nested structs are plain field bags that the provider fills and the core reads by value through
 * the configuration properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components.PowerUps.Settings;
using Match3.Game.Tutorial;
using Yuzu;
using Lime;

namespace Match3.Game
{
	/// <summary>
	/// Implements its own nested provider interface, so `Instance` itself can be handed to code
	/// that expects an `IExtensionProvider`, and it gets the same forwarding behaviour.
	/// </summary>
	public class Match3GlobalEnvironment : Match3GlobalEnvironment.IExtensionProvider
	{
		/// <summary>
		/// Can be set publicly but read only inside the class, so callers can swap the backing host
		/// but cannot reach it directly. The property starts out null, and every forwarding member
		/// below dereferences it, so any member used before assignment throws
		/// NullReferenceException.
		/// </summary>
		public IExtensionProvider ExtensionProvider { private get; set; }

		/// <summary>
		/// Created during type initialization, and the private constructor prevents any other
		/// instance. All game code therefore shares one environment, and replacing
		/// `ExtensionProvider` affects every caller at once.
		/// </summary>
		public static readonly Match3GlobalEnvironment Instance = new Match3GlobalEnvironment();

		public enum BombExplosionPattern
		{
			Diamond,
			Circle,
			Square,
		}

		/// <summary>
		/// These configuration properties return structs, so each read yields a copy. Assigning a
		/// field through them, as in `Config.BonusTime = 5`, does not compile, and changing a field
		/// on a local copy does not reach the provider. Array and dictionary fields inside a copy
		/// still point to the same objects the provider holds.
		/// </summary>
		public GameConfiguration Config => ExtensionProvider.Config;
		public TutorialsConfiguration TutorialsConfig => ExtensionProvider.TutorialsConfig;
		public DirectorConfiguration DirectorConfig => ExtensionProvider.DirectorConfig;
		public PathsConfiguration PathsConfig => ExtensionProvider.PathsConfig;
		public AdaptiveHintsConfiguration AdaptiveHintsConfig => ExtensionProvider.AdaptiveHintsConfig;
		public BonusConfiguration BonusConfig => ExtensionProvider.BonusConfig;
		public MechanicsConfiguration MechanicsConfig => ExtensionProvider.MechanicsConfig;
		public PowerUpsConfiguration PowerUpsConfig => ExtensionProvider.PowerUpsConfig;
		public FinalCascadeConfiguration FinalCascadeConfig => ExtensionProvider.FinalCascadeConfig;
		public MVCConfiguration MVCConfig => ExtensionProvider.MVCConfig;
		public IBoardProvider BoardProvider => ExtensionProvider.BoardProvider;


		/// <summary>
		/// The widgets, window and flags are read from the provider on every access and never
		/// cached. A flag that the host flips at runtime is therefore seen on the very next read.
		/// </summary>
		public Widget GlobalTasksWidget => ExtensionProvider.GlobalTasksWidget;
		public Widget RootWidget => ExtensionProvider.RootWidget;
		public IWindow GameWindow => ExtensionProvider.GameWindow;
		public bool IsPortraitOrientation => ExtensionProvider.IsPortraitOrientation;
		/// <summary>
		/// The testing and bot flags are separate provider values with no relation enforced here,
		/// so each one must be checked on its own.
		/// </summary>
		public bool IsBotTestingMode => ExtensionProvider.IsBotTestingMode;
		public bool IsTestingFrameSkipMode => ExtensionProvider.IsTestingFrameSkipMode;
		public bool IsTestTurnMade => ExtensionProvider.IsTestTurnMade;
		public bool IsTestingSpawnModeEnabled => ExtensionProvider.IsTestingSpawnModeEnabled;
		public bool IsBotTestActive => ExtensionProvider.IsBotTestActive;
		public bool IsTestingBotRunning => ExtensionProvider.IsTestingBotRunning;
		public bool IsCheatsEnabled => ExtensionProvider.IsCheatsEnabled;
		public bool IsGameFocused => ExtensionProvider.IsGameFocused;
		public bool IsTurboUpdate => ExtensionProvider.IsTurboUpdate;
		public bool IsLevelHelperDisabled => ExtensionProvider.IsLevelHelperDisabled;
		public bool IsSkipPowerUpPresentationTutorials => ExtensionProvider.IsSkipPowerUpPresentationTutorials;
		public bool IsTopSafeAreaRequired => ExtensionProvider.IsTopSafeAreaRequired;
		public string DataRootPath => ExtensionProvider.DataRootPath;
		/// <summary>
		/// The layer values are plain integers from the host; no ordering between them is checked
		/// here.
		/// </summary>
		public int ScoresLayer => ExtensionProvider.ScoresLayer;
		public int DialogResBarLayer => ExtensionProvider.DialogResBarLayer;
		public int OverMixerSwapLayer => ExtensionProvider.OverMixerSwapLayer;
		public int ChainBreakEffectLayer => ExtensionProvider.ChainBreakEffectLayer;
		public int CommonLayer => ExtensionProvider.CommonLayer;
		public int DialogTutorialLayer => ExtensionProvider.DialogTutorialLayer;
		public int DialogTutorialLayerHighlight => ExtensionProvider.DialogTutorialLayerHighlight;
		public int DialogTutorialLayerHack => ExtensionProvider.DialogTutorialLayerHack;
		public int FlyingMarbleLayer => ExtensionProvider.FlyingMarbleLayer;
		public int FlyingKiteLayer => ExtensionProvider.FlyingKiteLayer;
		public int PowerUpEffectLayer => ExtensionProvider.PowerUpEffectLayer;
		public int ScoresOverPowerUpEffectLayer => ExtensionProvider.ScoresOverPowerUpEffectLayer;
		public int FlyingMarbleShadowLayer => ExtensionProvider.FlyingMarbleShadowLayer;
		public int ComplimentLayer => ExtensionProvider.ComplimentLayer;

		/// <summary>
		/// `CollectedSoupDrops` is only read here, and it changes only through
		/// `IncCollectedSoupDrops` or the provider's own logic.
		/// </summary>
		public int CollectedSoupDrops => ExtensionProvider.CollectedSoupDrops;
		public int[] SoupTiers => ExtensionProvider.SoupTiers;

		public int UserGold => ExtensionProvider.UserGold;
		public float GameRootWidth => ExtensionProvider.GameRootWidth;
		public float GameRootHeight => ExtensionProvider.GameRootHeight;

		/// <summary>
		/// This read-write property stores nothing locally. Both the getter and the setter go to
		/// the provider, so the value lasts exactly as long as the provider keeps it.
		/// </summary>
		public LevelAttempt LastLevelLoseInfoStorage
		{
			get => ExtensionProvider.LastLevelLoseInfoStorage;
			set => ExtensionProvider.LastLevelLoseInfoStorage = value;
		}

		public LevelAttempt LastLevelWinInfoStorage
		{
			get => ExtensionProvider.LastLevelWinInfoStorage;
			set => ExtensionProvider.LastLevelWinInfoStorage = value;
		}

		/// <summary>
		/// This flag is also fully backed by the provider, so writing it here is the same as
		/// writing it on the host.
		/// </summary>
		public bool IsComplimentsVisible
		{
			get => ExtensionProvider.IsComplimentsVisible;
			set => ExtensionProvider.IsComplimentsVisible = value;
		}

		private Match3GlobalEnvironment() { }

		/// <summary>
		/// Combines the provider's `DataRootPath` with the given relative resource using
		/// `Path.Combine`. For example, the root "Data" with "Levels/1.json" gives
		/// "Data/Levels/1.json", with the separator chosen by the platform. If `resource` is
		/// rooted, `Path.Combine` returns it unchanged and ignores the data root, and a null
		/// argument throws ArgumentNullException.
		/// </summary>
		public string GetPathToDataResource(string resource)
		{
			return System.IO.Path.Combine(DataRootPath, resource);
		}

		/// <summary>
		/// The untyped `context` is handed to the provider unchanged, so its expected type is
		/// decided by the host's implementation.
		/// </summary>
		public bool IsMysteryBagSpawnUnlocked(MysteryBagSpawn mysteryBagSpawn, object context)
		{
			return ExtensionProvider.IsMysteryBagSpawnUnlocked(mysteryBagSpawn, context);
		}

		/// <summary>
		/// Returns the host-defined weight for this spawn. No normalization happens here, so the
		/// weights are only as consistent as the provider makes them.
		/// </summary>
		public float GetMysteryBagSpawnWeight(MysteryBagSpawn mysteryBagSpawn)
		{
			return ExtensionProvider.GetMysteryBagSpawnWeight(mysteryBagSpawn);
		}

		/// <summary>
		/// The default of 1 exists only on this facade. The interface method has no default, so
		/// code that calls the provider directly must always pass `count`.
		/// </summary>
		public void IncCollectedSoupDrops(int count = 1)
		{
			ExtensionProvider.IncCollectedSoupDrops(count);
		}

		/// <summary>
		/// Passes the frame delta and the live cell grid to the host on each board update, so any
		/// host work here runs inside the board's update path.
		/// </summary>
		public void OnPlayBoardUpdating(float delta, Cell[,] cells)
		{
			ExtensionProvider.OnPlayBoardUpdating(delta, cells);
		}


		/// <summary>
		/// The facade keeps no handler list of its own. Whether a later unsubscribe removes a
		/// handler depends entirely on how the provider matches the delegate it receives.
		/// </summary>
		public void SubscribeOnOrientationChanged(Action onOrientationChanged)
		{
			ExtensionProvider.SubscribeOnOrientationChanged(onOrientationChanged);
		}

		public void UnsubscribeOnOrientationChanged(Action onOrientationChanged)
		{
			ExtensionProvider.UnsubscribeOnOrientationChanged(onOrientationChanged);
		}

		public void SubscribeOnProgressChanged(Action onProgressChanged)
		{
			ExtensionProvider.SubscribeOnProgressChanged(onProgressChanged);
		}

		public void UnsubscribeOnProgressChanged(Action onProgressChanged)
		{
			ExtensionProvider.UnsubscribeOnProgressChanged(onProgressChanged);
		}

		/// <summary>
		/// The parameter is named `onProgressChanged` even here. Like the other subscription calls,
		/// it is forwarded unchanged and the provider decides what it is tied to.
		/// </summary>
		public void FinishSubscribed(Action onProgressChanged)
		{
			ExtensionProvider.FinishSubscribed(onProgressChanged);
		}

		public void FinishUnsubscribe(Action onProgressChanged)
		{
			ExtensionProvider.FinishUnsubscribe(onProgressChanged);
		}

		/// <summary>
		/// Every argument is passed explicitly to the provider, so the defaults declared on this
		/// method are the ones that take effect for calls through `Instance`. Changing a default
		/// only in the interface would not alter those calls.
		/// </summary>
		public Sound PlaySound(string soundFile, string polyphonicGroup = null, float pan = 0, int polyphonicMinInterval = 50,
			float pitch = 1, float priority = 0.5f, float volume = 1, bool looped = false, Func<bool> pauseChecker = null, 
			Func<bool> stopChecker = null)
		{
			return ExtensionProvider.PlaySound(soundFile, polyphonicGroup, pan, polyphonicMinInterval, pitch, priority, volume, 
				looped, pauseChecker, stopChecker);
		}

		public Sound PlayMusic(string musicName, bool looped = true, float volume = 1)
		{
			return ExtensionProvider.PlayMusic(musicName, looped, volume);
		}

		/// <summary>
		/// Accepts the same `(name, Sound)` pair that `StopMusic` returns, so callers can stop a
		/// track, keep the tuple, and later hand it back here to resume it.
		/// </summary>
		public void ResumeMusic((string musicName, Sound sound) savedMusic)
		{
			ExtensionProvider.ResumeMusic(savedMusic);
		}

		/// <summary>
		/// With `fadeoutTime` left at 0, the request reaches the provider with no fade. The
		/// returned tuple is the value to pass back into `ResumeMusic`.
		/// </summary>
		public (string name, Sound sound) StopMusic(float fadeoutTime = 0)
		{
			return ExtensionProvider.StopMusic(fadeoutTime);
		}

		/// <summary>
		/// As with `PlaySound`, all parameters are forwarded explicitly, so this method's defaults
		/// are the ones that apply (for example, priority 2 and no fade-in).
		/// </summary>
		public Sound PlayVoice(string name, bool looping = false, float priority = 2, float fadeinTime = 0, bool paused = false,
			float volume = 1, float pan = 0, float pitch = 1)
		{
			return ExtensionProvider.PlayVoice(name, looping, priority, fadeinTime, paused, volume, pan, pitch);
		}

		/// <summary>
		/// Returns a string rather than a `Sound`, and the facade hands it back exactly as the
		/// provider produced it.
		/// </summary>
		public string PlayAmbient(string ambientName)
		{
			return ExtensionProvider.PlayAmbient(ambientName);
		}

		public Sound PlayJingle(string soundFile)
		{
			return ExtensionProvider.PlayJingle(soundFile);
		}


		public ITutorialDialogHost CreateTutorialDialogHost()
		{
			return ExtensionProvider.CreateTutorialDialogHost();
		}

		public void OnGameProgressChanged()
		{
			ExtensionProvider.OnGameProgressChanged();
		}

		public void OnGoalsShowing()
		{
			ExtensionProvider.OnGoalsShowing();
		}

		public void OnTutorialStepComplete(string tutorialId)
		{
			ExtensionProvider.OnTutorialStepComplete(tutorialId);
		}

		/// <summary>
		/// The caller passes its own lose-life decision and gets back the provider's result, which
		/// may differ. The returned value, not the input, is the one to act on.
		/// </summary>
		public bool ProcessLoseLifeFlag(bool loseLife)
		{
			return ExtensionProvider.ProcessLoseLifeFlag(loseLife);
		}

		public bool IsWonConditionsResettingEnabled()
		{
			return ExtensionProvider.IsWonConditionsResettingEnabled();
		}

		/// <summary>
		/// Each value is an `IEnumerator&lt;object&gt;`, which can be walked only once. A tutorial
		/// that must run again needs a fresh dictionary from another call.
		/// </summary>
		public Dictionary<TutorialType, IEnumerator<object>> GetTutorials(ITutorialsEnvironment environment)
		{
			return ExtensionProvider.GetTutorials(environment);
		}

		/// <summary>
		/// Looks up the timing for one tutorial type from the provider. No fallback is applied here
		/// when a type has no timing.
		/// </summary>
		public Match3TutorialTiming GetTutorialTiming(TutorialType tutorialType)
		{
			return ExtensionProvider.GetTutorialTiming(tutorialType);
		}

		public void SetComboUsagesCount(AdaptiveHintTargets combo, int count)
		{
			ExtensionProvider.SetComboUsagesCount(combo, count);
		}

		public int GetComboUsagesCount(AdaptiveHintTargets combo)
		{
			return ExtensionProvider.GetComboUsagesCount(combo);
		}

		/// <summary>
		/// Any kind for which `IsLineBonus()` returns true is rewritten to
		/// `ItemKind.HorizontalBomb` before storing, so all line bonuses share one counter. For
		/// example, setting 3 for any such kind K stores 3 under `HorizontalBomb`, and reading K or
		/// `HorizontalBomb` afterwards returns that same 3.
		/// </summary>
		public void SetCollectedItemTotalCount(ItemKind itemKind, int count)
		{
			if(itemKind.IsLineBonus())
				itemKind = ItemKind.HorizontalBomb;
			ExtensionProvider.SetCollectedItemTotalCount(itemKind, count);
		}

		/// <summary>
		/// Applies the same line-bonus collapse as the setter, so reads and writes land on the same
		/// provider key. Changing the mapping in only one of these two methods would split the
		/// counters.
		/// </summary>
		public int GetCollectedItemTotalCount(ItemKind itemKind)
		{
			if(itemKind.IsLineBonus())
				itemKind = ItemKind.HorizontalBomb;
			return ExtensionProvider.GetCollectedItemTotalCount(itemKind);
		}

		public void SetAllBonusUsedInLevelCount(int count)
		{
			ExtensionProvider.SetAllBonusUsedInLevelCount(count);
		}

		public int GetAllBonusUsedInLevelCount()
		{
			return ExtensionProvider.GetAllBonusUsedInLevelCount();
		}

		/// <summary>
		/// Forwards the end-of-match notification, and any cleanup or bookkeeping is left to the
		/// host.
		/// </summary>
		public void OnFinishMatch3()
		{
			ExtensionProvider.OnFinishMatch3();
		}

		/// <summary>
		/// This is the contract the host implements to back the facade. Its members mirror the
		/// public surface above one for one, except for the facade-side line-bonus remapping and
		/// path combining. The facade also implements it, so the facade's public members and this
		/// contract must be kept in step.
		/// </summary>
		public interface IExtensionProvider
		{
			GameConfiguration Config { get; }
			TutorialsConfiguration TutorialsConfig { get; }
			DirectorConfiguration DirectorConfig { get; }
			PathsConfiguration PathsConfig { get; }
			AdaptiveHintsConfiguration AdaptiveHintsConfig { get; }
			BonusConfiguration BonusConfig { get; }
			MechanicsConfiguration MechanicsConfig { get; }
			PowerUpsConfiguration PowerUpsConfig { get; }
			FinalCascadeConfiguration FinalCascadeConfig { get; }
			MVCConfiguration MVCConfig { get; }
			IBoardProvider BoardProvider { get; }
			
			Widget GlobalTasksWidget { get; }
			Widget RootWidget { get; }
			IWindow GameWindow { get; }
			bool IsPortraitOrientation { get; }
			bool IsBotTestingMode { get; }
			bool IsTestingFrameSkipMode { get; }
			bool IsTurboUpdate { get; }
			bool IsLevelHelperDisabled { get; }
			bool IsSkipPowerUpPresentationTutorials { get; }
			bool IsTopSafeAreaRequired { get; }
			bool IsTestTurnMade { get; }
			bool IsTestingSpawnModeEnabled { get; }
			bool IsBotTestActive { get; }
			bool IsTestingBotRunning { get; }
			bool IsCheatsEnabled { get; }
			bool IsGameFocused { get; }
			string DataRootPath { get; }
			int ScoresLayer { get; }
			int DialogResBarLayer { get; }
			int OverMixerSwapLayer { get; }
			int ChainBreakEffectLayer { get; }
			int CommonLayer { get; }
			int DialogTutorialLayer { get; }
			int DialogTutorialLayerHighlight { get; }
			int DialogTutorialLayerHack { get; }
			int FlyingMarbleLayer { get; }
			int FlyingKiteLayer { get; }
			int PowerUpEffectLayer { get; }
			int ScoresOverPowerUpEffectLayer { get; }
			int FlyingMarbleShadowLayer { get; }
			int ComplimentLayer { get; }
			int CollectedSoupDrops { get; }
			int[] SoupTiers { get; }
			int UserGold { get; }
			float GameRootWidth { get; }
			float GameRootHeight { get; }
			LevelAttempt LastLevelLoseInfoStorage { get; set; }
			LevelAttempt LastLevelWinInfoStorage { get; set; }
			bool IsComplimentsVisible { get; set; }
			bool IsMysteryBagSpawnUnlocked(MysteryBagSpawn mysteryBagSpawn, object context);
			float GetMysteryBagSpawnWeight(MysteryBagSpawn mysteryBagSpawn);

			void IncCollectedSoupDrops(int count);

			void OnPlayBoardUpdating(float delta, Cell[,] cells);


			void SubscribeOnOrientationChanged(Action onOrientationChanged);
			void UnsubscribeOnOrientationChanged(Action onOrientationChanged);

			void SubscribeOnProgressChanged(Action onProgressChanged);
			void UnsubscribeOnProgressChanged(Action onProgressChanged);
			void FinishSubscribed(Action onProgressChanged);
			void FinishUnsubscribe(Action onProgressChanged);

			/// <summary>
			/// The defaults here apply only when the provider is called directly, because the
			/// facade always passes every argument.
			/// </summary>
			Sound PlaySound(string soundFile, string polyphonicGroup = null, float pan = 0, int polyphonicMinInterval = 50,
				float pitch = 1, float priority = 0.5f, float volume = 1, bool looped = false, Func<bool> pauseChecker = null,
				Func<bool> stopChecker = null);
			Sound PlayMusic(string musicName, bool looped = true, float volume = 1);
			string PlayAmbient(string ambientName);
			Sound PlayJingle(string soundFile);
			Sound PlayVoice(string name, bool looping = false, float priority = 2, float fadeinTime = 0, bool paused = false,
				float volume = 1, float pan = 0, float pitch = 1);

			void ResumeMusic((string musicName, Sound sound) savedMusic);
			(string name, Sound sound) StopMusic(float fadeoutTime = 0);


			ITutorialDialogHost CreateTutorialDialogHost();

			void OnGameProgressChanged();
			void OnGoalsShowing();
			void OnTutorialStepComplete(string tutorialId);

			bool ProcessLoseLifeFlag(bool loseLife);
			bool IsWonConditionsResettingEnabled();


			Dictionary<TutorialType, IEnumerator<object>> GetTutorials(ITutorialsEnvironment environment);
			
			Match3TutorialTiming GetTutorialTiming(TutorialType tutorialType);

			void SetComboUsagesCount(AdaptiveHintTargets combo, int count);
			int GetComboUsagesCount(AdaptiveHintTargets combo);
			/// <summary>
			/// The parameter is named `bonusKind` here but `itemKind` on the facade. Values
			/// arriving through the facade have already had line bonuses collapsed to
			/// `HorizontalBomb`.
			/// </summary>
			void SetCollectedItemTotalCount(ItemKind bonusKind, int count);
			int GetCollectedItemTotalCount(ItemKind bonusKind);
			void SetAllBonusUsedInLevelCount(int count);
			int GetAllBonusUsedInLevelCount();

			void OnFinishMatch3();
		}

		/// <summary>
		/// This is a mutable struct with public fields and no validation. In
		/// `default(GameConfiguration)`, every number is zero, every bool is false, and
		/// `UsedMarbles` and `BoardSpeedFactors` are null. Copies share any arrays and dictionaries
		/// they hold.
		/// </summary>
		public struct GameConfiguration
		{
			public ItemKind[] UsedMarbles;
			public float PlagueTargetCellLockFromFalling;

			/// <summary>
			/// These are two independent integers, and no relation between them is enforced here.
			/// </summary>
			public int TurnsLimitFlashingCount;
			public int TurnsLimitFlashingRatio;
			
			/// <summary>
			/// Paired Min/Max bounds like these are stored as given, and nothing in this struct
			/// checks that Min does not exceed Max.
			/// </summary>
			public float HardWallIdleDelayMinSec;
			public float HardWallIdleDelayMaxSec;
			public bool IsHardWallStopBonuses;
			public bool IsHardWallBlocksSpawner;
			
			public float CrawlerIdleDelayMinSec;
			public float CrawlerIdleDelayMaxSec;
			
			public int WalkerTargetColorCount;
			public float WalkerDamageDelayDefault;
			public float WalkerDamageDelayTarget;
			public int WalkerDamageDefault;
			public int WalkerDamageFromBonus;
			public int WalkerMaxCharge;
			public int WalkerColorCount;
			public bool CanWalkersDieSimultaneous;
			
			public int CoverFoldDamageDefault;
			public int CoverFoldDamageFromBonus;
			public int CoverFoldMaxCharge;
			public int CoverFoldMinLength;
			public float CoverFoldOpacity;
			
			public float GalantinePositionOffsetY;
			public float MarblesPositionOffsetY;
			public float ButterPositionOffsetY;
			public float ComboHighlightOffsetY;
			public float TutorialCellHighLightOffsetY;
			public float MarblesMinScale;
			public float MarblesMaxScale;
			public float MarblesMinRotation;
			public float MarblesMaxRotation;
			public float ItemDefaultHeight;
			public float ItemDefaultWidth;
			public float BlockedMarblesScale;
			public float BonusDefaultScale;
			public float BlockedBonusScale;
			public float CornerstoneDefaultScale;
			public float BlockedCornerstoneScale;
			public float MatchTipTimer;
			public float MatchTipAgainTimer;
			public float MatchHighlightTime;
			public float MatchHighlightBlinksPerSec;
			public bool MatchHighlightSoftReset;
			public float MysteryBagBlockerSpawnWeight;
			public float MysteryBagBonusSpawnWeight;

			public int MinimumGoalMarbleCountOnBoard;

			/// <summary>
			/// The field name is kept exactly as written, because other code binds to it by this
			/// spelling.
			/// </summary>
			public int CollectTeblclothScorePreCell;
			public int HitMatchAroundScore;
			public int MatchedMarblesForTimeBonus;
			/// <summary>
			/// Separate from the `DirectorDisableIfCombosLongerThan` field in
			/// `DirectorConfiguration`. The two are distinct fields, and setting one leaves the
			/// other unchanged.
			/// </summary>
			public int DirectorDisableIfCombosLongerThan;
			public int FireFlashBombScore;
			public int FireDoubleFlashBombScore;
			public int FireDoubleLineBombScore;
			public int FireLineAnd3x3BombScore;
			public int FireKiteAndOtherBonusScore;
			public int FireDouble3x3BombScore;
			public int DeliverCornerstoneScore;
			public int BerryScore;
			public int DestroyWallScore;
			public int HitWallScore;
			public int RemoveIceCubeBlockerScore;
			public int RemoveGravityCapBlockerScore;
			public int RemoveTrashLv1ItemScore;
			public int RemoveTrashLv2ItemScore;
			public int RemoveTrashLv3ItemScore;
			public int FillWaffleCellScore;
			public int HitBreakableWallLv1Score;
			public int HitBreakableWallLv2Score;
			public int HitBreakableWallLv3Score;
			public int DestroyIceScore;
			public int DestroyGravityCapScore;
			public int FireLineBombScore;
			public int Fire3x3BombScore;
			/// <summary>
			/// These pair priorities are plain integers, and their relative values are the only
			/// ordering between them; nothing here ranks them.
			/// </summary>
			public int LightningLightningPriority;
			public int LightningBombPriority;
			public int LightningLinePriority;
			public int BombBombPriority;
			public int BombLinePriority;
			public int LineLinePriority;
			public int LightningKitePriority;
			public int KiteKitePriority;
			public int KiteBombPriority;
			public int KiteLinePriority;
			public int KiteAnalysisPathUnderDropLength;
			public bool KiteAnalysisPathUnderDropAsSlide;
		
			public bool CanDropSlide;

			public int BonusTime;
			public int ExtraMovesSmallGain;
			public int ExtraMovesMediumGain;
			public int ExtraTimeSmallGain;
			public int ExtraTimeMediumGain;

			/// <summary>
			/// Default board dimensions as raw cell counts, with no lower bound checked here.
			/// </summary>
			public int DefaultCellsCountX;
			public int DefaultCellsCountY;
			
			public float ValuenessExpirationTime;
			public int EmptyCellValueness;
			public int EmptyCellGoalValueness;
			public int Resource1Valueness;
			public int Resource1GoalValueness;
			public int Resource2Valueness;
			public int Resource2GoalValueness;
			public int Resource3Valueness;
			public int Resource3GoalValueness;
			public int MarbleValueness;
			public int MarbleGoalValueness;
			public int BonusValueness;
			public int BonusGoalValueness;
			
			public BoardTrashPeriodRatio DefaultBoardTrashPeriodRatio;
			
			public int MaxGalantineLevel;
			public float GalantineInnerScale;
			public int GalantineValueness;
			public int GalantineGoalValueness;
			public int FrozenDropValueness;
			
			public bool IsLightningLightningAffectsBonuses;
			public bool IsLightningLightningUseSpiralEffect;
			public bool IsLightningLightningUseAlternativeAnimation;
			public float LightningLightningExplosionTime;
			public float LightningLightningEffectTime;
			public float AlternativeLightningLightningExplosionTime;
			public float AlternativeLightningLightningEffectTime;
			
			public bool IsMarbleDamagersWaitForStaticField;
			public bool IsMarbleFlyToCompletedGoal;
			public bool IsMarbleFlyToNonCompletedGoal;
			public float GoalMarbleFlightDelayVertical;
			public float GoalMarbleFlightDelayHorizontal;
			public float GoalMarbleFlightDelayBonusSpawn;
			
			public string PaletteName;
			public float DecalFillingPercentage;
			public bool VisualizeMatchScores;
			
			public int MaximumGoalCount;
			
			public bool IsShovelBreakAllBlockerLevels;
			public bool IsShovelBreaksAllTrashLevels;
			
			public bool IsFrozenMatchAllowed;
			public bool IsMatchDamageFromSwipeUnique;
			
			public bool IsButterFillingBySwap;
			public bool IsButterFillingByBonusSwap;
			
			public bool IsTrashLeavesMarbleAfterDeath;
			
			public float MovingHardTrashIdleDelayMinSec;
			public float MovingHardTrashIdleDelayMaxSec;
			public bool IsMovingHardTrashMovesAfterWalker;

			public int MaximumAvailableMarbleDamagerBoltSounds;

			public bool ActivateBonusWithSingleTap;

			public float LongboardBorderSize;
			public float ExtendedLongboardBorderSize;

			public bool ProcessVoidImmediatelyOnLongboard;

			public bool IncludeRemainingItemsInRewards;

			public int MatchOverAvailableMaxSoundsPitchNumber;
			public bool ShowUnavailablePowerUpsIcons;
			public bool PlayRandomMatchSound;
			
			public int LinkedBrickColorCount;
			public float LinkedBrickBreakingDelay;

			public bool UseRootDamageReason;

			public bool IsBonusBombPreventsShuffle;
			
			public bool IsBonusKitePreventsShuffle;
			
			public bool IsBonusLinePreventsShuffle;
			
			public bool IsBonusLightningPreventsShuffle;
			
			public bool EnableItemsSwapByTap;
			
			public bool IsPadStackingByPadPackSpawn;
			
			public int MinRequiredCellCountForBoostersSpawn;
			public bool AllowBoostersSpawnOverPredefinedItems;
			public bool AllowBoostersSpawnOverBonuses;
			public bool AllowBoostersSpawnNearBonuses;

			/// <summary>
			/// Stays null unless the provider assigns it, so lookups by key must allow for both a
			/// null dictionary and a missing key.
			/// </summary>
			public Dictionary<string, float> BoardSpeedFactors;
			
			public bool EnableLineBonusSpawn;
			public bool EnableBombBonusSpawn;
			public bool EnableKiteBonusSpawn;
			public bool EnableLightningSpawn;
			
			public float ItemSwapTime;
			public float ItemShakeTime;
			public float ItemFallFromSpawnerInterval;
			public float ItemFallSpeed;
			public float ItemFallAcceleration;
			public float ItemFallMaxSpeed;
			public float ItemFallInterval;
			public float ItemDieTime;
			public float ItemSideFallSpeedFactor;
			
			public float OpenTeleportDuration;
			
			public float WaveWithoutGravityInitialDelay;
			public float WaveWithGravityInitialDelay;
			public float WaveWithoutGravityInterval;
			public float WaveWithGravityInterval;
			public float WaveItemTime;
			
			public float BobEffectDuration;
			public float BobEffectMarbleScale;
			public float BobEffectGainFactor;
			
			public float BonusCreationDelay;
			public float BonusCreationTime;
			
			public bool IsHelperEnabled;
			public float HelperReduceStep;
		}

		/// <summary>
		/// Holds per-tutorial cell data keyed by `TutorialType`. Each entry is a jagged array of
		/// `IntVector2` groups, and the three dictionaries are filled independently, so one may
		/// hold a key that another lacks.
		/// </summary>
		public struct TutorialsConfiguration
		{
			public bool IsTutorialsRestricted;
			public bool Match3HorizontalDirection;
			public bool LightningHorizontalDirection;
			public bool BombBonusTHorizontalDirection;
			public bool BombBonusLHorizontalDirection;
			public bool MakeKiteOneHorizontalDirection;
			public bool MakeKiteTwoHorizontalDirection;
			public bool ButterHorizontalDirection;
			
			public bool ChainsHorizontalDirection;
			public bool GalantineHorizontalDirection;
			
			public Dictionary<TutorialType, IntVector2[][]> MainMatchPositions;
			public Dictionary<TutorialType, IntVector2[][]> AdditionalHighlightCells;
			public Dictionary<TutorialType, IntVector2[][]> AdditionalActiveCells;
		}

		/// <summary>
		/// These director tuning values are all plain fields, and no cross-field rules are checked
		/// here.
		/// </summary>
		public struct DirectorConfiguration
		{
			public float DirectorStartingCascadesDuration;
			public float DirectorStartingCascadesIntensity;
			public float DirectorStartingCascadesStopAtCompletion;

			public float DirectorEndingCascadesDuration;
			public float DirectorEndingCascadesIntensity;
			public float DirectorEndingCascadesStopAtCompletion;
			
			/// <summary>
			/// Each colour strategy has its own desired-limit and per-attempt value pair, which is
			/// stored side by side and never combined here.
			/// </summary>
			public float DirectorBlueStrategyDesiredLimit;
			public float DirectorBlueStrategySimplifyPerAttempt;
	
			public float DirectorGreenStrategyDesiredLimit;
			public float DirectorGreenStrategySimplifyPerAttempt;
	
			public float DirectorRedStrategyDesiredLimit;
			public float DirectorRedStrategySimplifyPerAttempt;
			
			public float DirectorPurpleStrategyDesiredLimit;
			public float DirectorPurpleStrategySimplifyPerAttempt;

			public int DirectorInvestmentsToSetHelperOnMaximum;
			public int DirectorAddToInvestmentsForRealCashPurchase;

			public int DirectorPreventCombosLongerThan;
			public int DirectorDisableIfCombosLongerThan;
			public int DirectorMakeHarderIfMovesMoreThan;
			public int DirectorMakeEasierIfMovesLessThan;
			public int DirectorMarblesThresholdToMakeEasierIfFewMoves;
			public float DirectorMakeHarderFactorPerMove;
			public float DirectorMakeEasierFactorPerMove;
			public float DirectorPenaltyPerBonus;
			public float DirectorPenaltyPerCleaver;

			public float DirectorFinalBonusSpawningProbability;
			
			public float DirectorFunMegaDropThreshold;
		}

		/// <summary>
		/// Holds named path strings supplied by the host. This type does not combine them with
		/// `DataRootPath`; callers resolve them as needed.
		/// </summary>
		public struct PathsConfiguration
		{
			public string BoardLayers;
			public string AdaptiveHints;
			public string MechanicTypesReferences;
			public string Match3Root;
			public string LineBonusSettings;
			public string KiteBonusSettings;
			public string DiscoBallBonusSettings;
			public string MarbleColorDamagerSettings;
			public string BombBonusSettings;
			public string PowerUpsSettings;
			public string FinalCascadeSettings;
		}

		/// <summary>
		/// Exposed as a `ReadOnlyCollection`, so readers cannot add or remove entries through it.
		/// </summary>
		public struct AdaptiveHintsConfiguration
		{
			public ReadOnlyCollection<AdaptiveHintType> AdaptiveHintTypes;
		}

		/// <summary>
		/// `DiscoBallSettings` uses the same `ColorDamagerSettings` type as
		/// `MechanicsConfiguration.MarbleColorDamagerSettings`, but the two fields are set
		/// separately.
		/// </summary>
		public struct BonusConfiguration
		{
			public LineBonusSettings LineSettings;
			public BombBonusSettings BombSettings;
			public KiteBonusSettings KiteSettings;
			public ColorDamagerSettings DiscoBallSettings;
		}

		public struct MechanicsConfiguration
		{
			public ColorDamagerSettings MarbleColorDamagerSettings;
		}

		public struct PowerUpsConfiguration
		{
			public PowerUpsSettings PowerUpsSettings;
		}

		public struct FinalCascadeConfiguration
		{
			public FinalCascadeSettings FinalCascadeSettings;
		}

		/// <summary>
		/// Holds a single flag, read through `MVCConfig` like the other configuration structs.
		/// </summary>
		public struct MVCConfiguration
		{
			public bool IsPowerUpsControllersHidden;
		}

		/// <summary>
		/// Supplies logic boards by type. `RegisterBoardCreation&lt;T&gt;` records a factory that
		/// takes an int and returns a `LogicBoard`, and `GetBoard&lt;T&gt;` returns a board of that
		/// type for a given level and version. The `where T : LogicBoard` constraint limits both
		/// methods to board subclasses, and `beforeCreating` receives the typed board. `cloneIt`
		/// defaults to false.
		/// </summary>
		public interface IBoardProvider
		{
			void RegisterBoardCreation<T>(Func<int, LogicBoard> creation) where T : LogicBoard;
			T GetBoard<T>(LevelInfo levelInfo, int version, Action<T> beforeCreating = null, bool cloneIt = false) where T : LogicBoard;
		}
	}
}
