/*
 * Supplies the match-3 engine with configuration, persistent progress, sound, power-up and
 * tutorial services from the host game, through explicit implementations of five
 * extension-provider interfaces. The static Activate creates the single Instance. The private
 * constructor stores the settings providers, builds two change-subscription adapters over shared
 * storage, and runs Initialize, which fills the configuration objects from string settings and
 * settings assets. The instance Activate then forwards player-inventory power-up count changes to
 * the power-up CountChanged event. Progress values live in the Storage and FinishStorage members
 * of shared storage and in LocalStorage in local storage. Power-up and tutorial queries first map
 * the engine's legacy enum or int type to a host type, then ask the player inventory or the
 * tutorials manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Robot.Layer2.Common;
using Robot.Layer3.Common;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Tutorials;
using Robot.Layer3.Common.Player;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Cyvinix.Core2.Common.Extensions;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.SoundSystem;
using Cyvinix.Solvelix.Common.Analytics;
using Match3.Game;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components.PowerUps;
using Match3.Game.Common.Components.PowerUps.Settings;
using Match3.Game.Tutorial;
using Yuzu;
using Lime;
// ReSharper disable IdentifierTypo

namespace Robot.Layer4.Common
{
	/// <summary>
	/// Interface members are implemented explicitly, so callers reach them by casting Instance to
	/// the interface. Apart from the nested Settings enum, the public surface is Instance, the
	/// static Activate and SetAllBonusUsedInLevelCount.
	/// </summary>
	public class Match3Environment :
		Match3GlobalEnvironment.IExtensionProvider,
		PowerUps.IExtensionProvider,
		PowerUps<Match3BoardContext>.IExtensionProvider,
		TutorialTypeExtensions.IExtensionProvider,
		TutorialTypeExtensions<Match3BoardContext>.IExtensionProvider
	{
		/// <summary>
		/// Keys for gameSettings; FragmentPowerUpAvailabilityInfo names the fragment asset that
		/// ShowPowerUpAvailableInfo loads.
		/// </summary>
		public enum Settings
		{
			FragmentPowerUpAvailabilityInfo,
		}

		/// <summary>
		/// Assigned once by the static Activate; a second Activate throws, so Instance keeps the
		/// first object created.
		/// </summary>
		public static Match3Environment Instance { get; private set; }

		/// <summary>
		/// Prefix of the three audio folders below; the engine also receives this value through the
		/// DataRootPath property.
		/// </summary>
		private const string DataRootPath = "Group_Match3Game/Group_Legacy";
		/// <summary>
		/// Folder that PlaySound joins in front of effect file names.
		/// </summary>
		private const string DataSoundsPath = DataRootPath + "/Audio/Sounds";
		/// <summary>
		/// Folder used for both PlayMusic and PlayJingle file names.
		/// </summary>
		private const string DataMusicPath = DataRootPath + "/Audio/Music";
		/// <summary>
		/// Folder that PlayAmbient joins in front of ambient names.
		/// </summary>
		private const string DataAmbientPath = DataRootPath + "/Audio/Ambient";

		/// <summary>
		/// Read for the power-up availability fragment name in ShowPowerUpAvailableInfo.
		/// </summary>
		private readonly SettingsProvider<Settings> gameSettings;
		/// <summary>
		/// Source for config, directorConfig and mvcConfig, and for the UsedMarbles,
		/// DefaultBoardTrashPeriodRatio and mystery bag weight keys read by name.
		/// </summary>
		private readonly StringSettingsProvider settingsProvider;
		private readonly StringSettingsProvider tutorialsSettingsProvider;
		/// <summary>
		/// Fills pathsConfig, whose entries are the asset paths that Initialize reads settings
		/// assets from.
		/// </summary>
		private readonly StringSettingsProvider pathsSettingsProvider;
		private readonly StringSettingsProvider resourceMultiplierSettingsProvider;

		/// <summary>
		/// Set at the end of Initialize, after every read has succeeded; if a read throws, the flag
		/// stays false.
		/// </summary>
		private bool isInitialized;

		/// <summary>
		/// Filled in Initialize and handed to the engine by the IExtensionProvider properties
		/// below.
		/// </summary>
		private Match3GlobalEnvironment.GameConfiguration config;
		private Match3GlobalEnvironment.TutorialsConfiguration tutorialsConfig;
		private Match3GlobalEnvironment.DirectorConfiguration directorConfig;
		private Match3GlobalEnvironment.MVCConfiguration mvcConfig;
		private Match3GlobalEnvironment.PathsConfiguration pathsConfig;
		/// <summary>
		/// These five get their members from settings assets loaded in Initialize rather than from
		/// AutoAssignTo.
		/// </summary>
		private Match3GlobalEnvironment.AdaptiveHintsConfiguration adaptiveHintsConfig;
		private Match3GlobalEnvironment.BonusConfiguration bonusConfig;
		private Match3GlobalEnvironment.MechanicsConfiguration mechanicsConfig;
		private Match3GlobalEnvironment.PowerUpsConfiguration powerUpsConfig;
		private Match3GlobalEnvironment.FinalCascadeConfiguration finalCascadeConfig;

		/// <summary>
		/// Returned to the engine as its BoardProvider.
		/// </summary>
		private readonly LevelInfoEnsureBoardProvider levelInfoEnsureBoardProvider = new LevelInfoEnsureBoardProvider();

		/// <summary>
		/// Tutorial dialog fragment created by the latest CreateTutorialDialogHost call; a new
		/// request removes the previous one first, so at most one is tracked here.
		/// </summary>
		private FragmentMatch3TutorialLegacy activeMatch3Tutorial;
		/// <summary>
		/// Subscription helper created for Storage; the engine's progress-change subscribers attach
		/// to it.
		/// </summary>
		private readonly LegacySubscriptionHelperAdapter storageChangedAdapter;
		/// <summary>
		/// Separate helper created for FinishStorage under a different name; FinishSubscribed and
		/// FinishUnsubscribe use it.
		/// </summary>
		private readonly LegacySubscriptionHelperAdapter finishStorageChangedAdapter;

		/// <summary>
		/// Reached through the static Activate; it dereferences
		/// AsyncStorage2&lt;SharedStorage&gt;.Instance, so shared storage must be set up before
		/// activation.
		/// </summary>
		private Match3Environment(
			SettingsProvider<Settings> gameSettings,
			StringSettingsProvider settingsProvider,
			StringSettingsProvider tutorialsSettingsProvider,
			StringSettingsProvider pathsSettingsProvider,
			StringSettingsProvider resourceMultiplierSettingsProvider)
		{
			this.gameSettings = gameSettings;
			this.settingsProvider = settingsProvider;
			this.tutorialsSettingsProvider = tutorialsSettingsProvider;
			this.pathsSettingsProvider = pathsSettingsProvider;
			this.resourceMultiplierSettingsProvider = resourceMultiplierSettingsProvider;

			this.storageChangedAdapter = new LegacySubscriptionHelperAdapter(
				AsyncStorage2<SharedStorage>.Instance.CreateSubscriptionHelperForType<Storage>(
					nameof(Match3Environment), 50));

			this.finishStorageChangedAdapter = new LegacySubscriptionHelperAdapter(
				AsyncStorage2<SharedStorage>.Instance.
					CreateSubscriptionHelperForType<FinishStorage>(nameof(Match3Environment) + "FinishStorage", 50));

			// Runs after all fields are set, because Initialize reads the settings providers
			// stored above.
			Initialize();
		}

		/// <summary>
		/// Order matters: pathsConfig is assigned before the asset reads that take their paths from
		/// it, and the tutorial positions are copied from Match3TutorialsManager, which must
		/// already exist.
		/// </summary>
		private void Initialize()
		{
			if (isInitialized)
				return;

			// DefaultBoardTrashPeriodRatio is written after AutoAssignTo, so the parsed value
			// replaces whatever the automatic assignment left in that field.
			settingsProvider.AutoAssignTo(ref config);
			config.DefaultBoardTrashPeriodRatio =
				BoardTrashPeriodRatio.Parse(settingsProvider.GetValue<string>("DefaultBoardTrashPeriodRatio"));
			// UsedMarbles is a comma-separated list of integer item kinds. Entries that fail to
			// parse become ItemKind.None and are then dropped by the IsMarble filter together
			// with non-marble kinds, so "3,x,5" keeps only those of 3 and 5 that are marbles.
			config.UsedMarbles =
				settingsProvider.GetValue<string>("UsedMarbles").
					Split(',').
					Select((v) =>
					{
						// int.TryParse accepts surrounding whitespace, so "3, 5" parses both
						// entries; an empty setting splits into one empty entry and ends as an
						// empty array.
						if (int.TryParse(v, out var value))
							return (ItemKind)value;
						return ItemKind.None;
					}).
					Where(ItemKindExtensions.IsMarble).
					ToArray();

			settingsProvider.AutoAssignTo(ref directorConfig);
			settingsProvider.AutoAssignTo(ref mvcConfig);

			tutorialsSettingsProvider.AutoAssignTo(ref tutorialsConfig);
			pathsSettingsProvider.AutoAssignTo(ref pathsConfig);

			// Replaced rather than merged, so whatever AutoAssignTo put in these dictionaries is
			// discarded and only tutorial-manager entries remain.
			tutorialsConfig.MainMatchPositions = new Dictionary<TutorialType, IntVector2[][]>();
			tutorialsConfig.AdditionalHighlightCells = new Dictionary<TutorialType, IntVector2[][]>();
			tutorialsConfig.AdditionalActiveCells = new Dictionary<TutorialType, IntVector2[][]>();

			ReadOnlyCollection<Match3TutorialType> tutorialTypes = Match3TutorialsManager.Instance.GetTutorialTypes();
			// Per tutorial type, the arrays are indexed by phase order: a type with three phases
			// yields three-element arrays whose element 1 holds phase 1's cells. Entries are keyed
			// by LegacyType, so a later type with the same legacy key overwrites an earlier one.
			foreach (Match3TutorialType m3TutorialType in tutorialTypes)
			{
				IntVector2[][] mainMatchPositions = new IntVector2[m3TutorialType.Phases.Length][];
				IntVector2[][] additionalHighlightCells = new IntVector2[m3TutorialType.Phases.Length][];
				IntVector2[][] additionalActiveCells = new IntVector2[m3TutorialType.Phases.Length][];

				for (int index = 0; index < m3TutorialType.Phases.Length; index++)
				{
					Match3TutorialType.Phase phase = m3TutorialType.Phases[index];
					mainMatchPositions[index] = phase.MainMatchPositions;
					additionalHighlightCells[index] = phase.AdditionalHighlightCells;
					additionalActiveCells[index] = phase.AdditionalActiveCells;
				}

				tutorialsConfig.MainMatchPositions[m3TutorialType.LegacyType] = mainMatchPositions;
				tutorialsConfig.AdditionalHighlightCells[m3TutorialType.LegacyType] = additionalHighlightCells;
				tutorialsConfig.AdditionalActiveCells[m3TutorialType.LegacyType] = additionalActiveCells;
			}

			// The dictionary declared further down already exists here, because field initializers
			// run before the constructor body. Every defined MysteryBagSpawn value gets a key; for
			// a member named Foo, the format G yields the setting MysteryBagFooSpawnWeight.
			mysteryBagSpawnWeights.Clear();
			foreach (MysteryBagSpawn mysteryBagSpawn in (MysteryBagSpawn[])Enum.GetValues(typeof(MysteryBagSpawn)))
			{
				mysteryBagSpawnWeights[mysteryBagSpawn] = settingsProvider.GetValue<float>(
					$"MysteryBag{mysteryBagSpawn:G}SpawnWeight");
			}

			// The list is wrapped in a ReadOnlyCollection, so the engine cannot add or remove hint
			// types through this property.
			adaptiveHintsConfig.AdaptiveHintTypes = new ReadOnlyCollection<AdaptiveHintType>(
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.AdaptiveHints,
					AssetsManager.CachePolicy.Immutable,
					new List<AdaptiveHintType>()));

			bonusConfig.LineSettings =
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.LineBonusSettings,
					AssetsManager.CachePolicy.Immutable,
					new LineBonusSettings());

			bonusConfig.BombSettings =
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.BombBonusSettings,
					AssetsManager.CachePolicy.Immutable,
					new BombBonusSettings());

			bonusConfig.KiteSettings =
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.KiteBonusSettings,
					AssetsManager.CachePolicy.Immutable,
					new KiteBonusSettings());

			// Disco ball and marble color damage share the ColorDamagerSettings type but are read
			// from separate paths.
			bonusConfig.DiscoBallSettings =
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.DiscoBallBonusSettings,
					AssetsManager.CachePolicy.Immutable,
					new ColorDamagerSettings());

			mechanicsConfig.MarbleColorDamagerSettings =
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.MarbleColorDamagerSettings,
					AssetsManager.CachePolicy.Immutable,
					new ColorDamagerSettings());

			powerUpsConfig.PowerUpsSettings =
				PersistenceLibrary.ReadAsset(
					PersistenceLibrary.ForSettings,
					pathsConfig.PowerUpsSettings,
					AssetsManager.CachePolicy.Immutable,
					new PowerUpsSettings());

			// Loaded synchronously through AssetsManager itself rather than PersistenceLibrary,
			// and the asset's Value is stored.
			finalCascadeConfig.FinalCascadeSettings =
				AssetsManager.Instance.GetSimpleSync<FinalCascadeSettings>(
					pathsConfig.FinalCascadeSettings,
					AssetsManager.PreloadAssetsType.None,
					AssetsManager.CachePolicy.Immutable).Value;

			isInitialized = true;
		}

		/// <summary>
		/// The inventory reports host power-up types; the handler forwards only those with a legacy
		/// mapping, and types whose LegacyType is null raise nothing.
		/// </summary>
		private void Activate()
		{
			PlayerInventory.Instance.PowerUpCountChanged += match3PowerUpType =>
			{
				if (match3PowerUpType.LegacyType is { } powerUpType)
					PowerUpCountChanged?.Invoke(powerUpType);
			};
		}

		/// <summary>
		/// Must run once before anything reads Instance; a repeat call throws
		/// InvalidOperationException. Instance is assigned before the event hookup, so if the
		/// constructor throws, Instance stays null.
		/// </summary>
		public static void Activate(
			SettingsProvider<Settings> gameSettings,
			StringSettingsProvider settingsProvider,
			StringSettingsProvider tutorialsSettingsProvider,
			StringSettingsProvider pathsSettingsProvider,
			StringSettingsProvider resourceMultiplierProvider)
		{
			if (Instance != null)
				throw new InvalidOperationException("Match3Environment already activated");

			Instance = new Match3Environment(
				gameSettings,
				settingsProvider,
				tutorialsSettingsProvider,
				pathsSettingsProvider,
				resourceMultiplierProvider);
			Instance.Activate();
		}

		#region Match3GlobalEnvironment.IExtensionProvider

		Match3GlobalEnvironment.GameConfiguration Match3GlobalEnvironment.IExtensionProvider.Config => config;

		Match3GlobalEnvironment.TutorialsConfiguration Match3GlobalEnvironment.IExtensionProvider.TutorialsConfig =>
			tutorialsConfig;

		Match3GlobalEnvironment.DirectorConfiguration Match3GlobalEnvironment.IExtensionProvider.DirectorConfig =>
			directorConfig;

		Match3GlobalEnvironment.PathsConfiguration Match3GlobalEnvironment.IExtensionProvider.PathsConfig =>
			pathsConfig;

		Match3GlobalEnvironment.AdaptiveHintsConfiguration Match3GlobalEnvironment.IExtensionProvider.AdaptiveHintsConfig =>
			adaptiveHintsConfig;

		Match3GlobalEnvironment.BonusConfiguration Match3GlobalEnvironment.IExtensionProvider.BonusConfig =>
			bonusConfig;

		Match3GlobalEnvironment.MechanicsConfiguration Match3GlobalEnvironment.IExtensionProvider.MechanicsConfig =>
			mechanicsConfig;

		Match3GlobalEnvironment.PowerUpsConfiguration Match3GlobalEnvironment.IExtensionProvider.PowerUpsConfig =>
			powerUpsConfig;

		Match3GlobalEnvironment.FinalCascadeConfiguration Match3GlobalEnvironment.IExtensionProvider.FinalCascadeConfig =>
			finalCascadeConfig;

		Match3GlobalEnvironment.MVCConfiguration Match3GlobalEnvironment.IExtensionProvider.MVCConfig =>
			mvcConfig;

		Match3GlobalEnvironment.IBoardProvider Match3GlobalEnvironment.IExtensionProvider.BoardProvider =>
			levelInfoEnsureBoardProvider;

		/// <summary>
		/// Same widget as RootWidget below: the game's root.
		/// </summary>
		Widget Match3GlobalEnvironment.IExtensionProvider.GlobalTasksWidget => Game.Root;

		bool Match3GlobalEnvironment.IExtensionProvider.IsPortraitOrientation => Game.Window.IsOrientationPortrait();

		/// <summary>
		/// Test and bot switches are fixed values here, while orientation, safe area and cheats are
		/// read live from the window, the native environment and CheatsManager.
		/// </summary>
		bool Match3GlobalEnvironment.IExtensionProvider.IsBotTestingMode => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsTestingFrameSkipMode => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsTurboUpdate => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsLevelHelperDisabled => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsSkipPowerUpPresentationTutorials => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsTopSafeAreaRequired => Native.NativeEnvironment.Instance.IsTopSafeAreaRequired;

		/// <summary>
		/// Reports every spawn as locked, whatever the spawn or context.
		/// </summary>
		bool Match3GlobalEnvironment.IExtensionProvider.IsMysteryBagSpawnUnlocked(MysteryBagSpawn mysteryBagSpawn, object context)
		{
			return false;
		}

		/// <summary>
		/// Filled by Initialize with a weight for every defined MysteryBagSpawn value; a value
		/// outside the enum has no key, and the indexer throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<MysteryBagSpawn, float> mysteryBagSpawnWeights = new Dictionary<MysteryBagSpawn, float>();
		float Match3GlobalEnvironment.IExtensionProvider.GetMysteryBagSpawnWeight(MysteryBagSpawn mysteryBagSpawn)
		{
			return mysteryBagSpawnWeights[mysteryBagSpawn];
		}

		bool Match3GlobalEnvironment.IExtensionProvider.IsTestTurnMade => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsTestingSpawnModeEnabled => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsBotTestActive => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsTestingBotRunning => false;

		bool Match3GlobalEnvironment.IExtensionProvider.IsCheatsEnabled => CheatsManager.IsActivated();

		bool Match3GlobalEnvironment.IExtensionProvider.IsGameFocused => true;

		string Match3GlobalEnvironment.IExtensionProvider.DataRootPath => DataRootPath;

		int Match3GlobalEnvironment.IExtensionProvider.ScoresLayer => RenderLayers.Match3Scores;

		int Match3GlobalEnvironment.IExtensionProvider.DialogResBarLayer => RenderLayers.Match3DialogResBar;

		int Match3GlobalEnvironment.IExtensionProvider.OverMixerSwapLayer => RenderLayers.Match3OverMixerSwap;

		int Match3GlobalEnvironment.IExtensionProvider.ChainBreakEffectLayer => RenderLayers.Match3ChainBreakEffect;

		int Match3GlobalEnvironment.IExtensionProvider.CommonLayer => RenderLayers.Match3Common;

		int Match3GlobalEnvironment.IExtensionProvider.DialogTutorialLayer => RenderLayers.Match3DialogTutorial;

		int Match3GlobalEnvironment.IExtensionProvider.FlyingMarbleLayer => RenderLayers.Match3FlyingMarble;

		int Match3GlobalEnvironment.IExtensionProvider.FlyingMarbleShadowLayer => RenderLayers.Match3FlyingMarbleShadow;

		int Match3GlobalEnvironment.IExtensionProvider.DialogTutorialLayerHighlight => RenderLayers.Match3DialogTutorialHighlight;

		int Match3GlobalEnvironment.IExtensionProvider.DialogTutorialLayerHack => 24;

		int Match3GlobalEnvironment.IExtensionProvider.FlyingKiteLayer => RenderLayers.Match3FlyingKite;

		int Match3GlobalEnvironment.IExtensionProvider.PowerUpEffectLayer => RenderLayers.Match3PowerUpEffect;

		int Match3GlobalEnvironment.IExtensionProvider.ScoresOverPowerUpEffectLayer => RenderLayers.Match3ScoresOverPowerUpEffect;

		int Match3GlobalEnvironment.IExtensionProvider.ComplimentLayer => RenderLayers.Match3Compliment;

		/// <summary>
		/// Soup drops are not tracked: the count is fixed at zero, tiers are a new empty array on
		/// every read, and IncCollectedSoupDrops ignores its argument.
		/// </summary>
		int Match3GlobalEnvironment.IExtensionProvider.CollectedSoupDrops => 0;

		int[] Match3GlobalEnvironment.IExtensionProvider.SoupTiers => new int[0];

		/// <summary>
		/// Read live from the player inventory on each access.
		/// </summary>
		int Match3GlobalEnvironment.IExtensionProvider.UserGold => PlayerInventory.Instance.SoftCurrency;

		Widget Match3GlobalEnvironment.IExtensionProvider.RootWidget
		{
			get { return Game.Root; }
		}

		IWindow Match3GlobalEnvironment.IExtensionProvider.GameWindow
		{
			get { return Game.Window.DirectWindow; }
		}

		float Match3GlobalEnvironment.IExtensionProvider.GameRootWidth => Game.Root.Width;

		float Match3GlobalEnvironment.IExtensionProvider.GameRootHeight => Game.Root.Height;

		/// <summary>
		/// The key is combo.ToString(), the enum member's name for defined values, so renaming a
		/// member leaves counts stored under the old name unreachable. An existing entry is
		/// overwritten.
		/// </summary>
		void Match3GlobalEnvironment.IExtensionProvider.SetComboUsagesCount(AdaptiveHintTargets combo, int count)
		{
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => 
				storage.PassedAdaptiveHintsCounter[combo.ToString()] = count, true);
		}

		/// <summary>
		/// Returns 0 for a combo with no stored entry.
		/// </summary>
		int Match3GlobalEnvironment.IExtensionProvider.GetComboUsagesCount(AdaptiveHintTargets combo)
		{
			return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().
				PassedAdaptiveHintsCounter.TryGetValue(combo.ToString(), out var count)
				? count
				: 0;
		}

		/// <summary>
		/// Keyed by the ItemKind name, like the combo counters, but stored in FinishStorage and
		/// passed false as the flag argument.
		/// </summary>
		void Match3GlobalEnvironment.IExtensionProvider.SetCollectedItemTotalCount(ItemKind bonusKind, int count)
		{
			AsyncStorage2<SharedStorage>.Change<FinishStorage>((ref FinishStorage storage) => 
				storage.CollectedItemCount[bonusKind.ToString()] = count, false);
		}

		/// <summary>
		/// Returns 0 for an item kind with no stored entry.
		/// </summary>
		int Match3GlobalEnvironment.IExtensionProvider.GetCollectedItemTotalCount(ItemKind bonusKind)
		{
			return AsyncStorage2<SharedStorage>.Instance.Get<FinishStorage>().
				CollectedItemCount.TryGetValue(bonusKind.ToString(), out var count)
				? count
				: 0;
		}

		/// <summary>
		/// Public rather than explicit; writes the counter that GetAllBonusUsedInLevelCount reads.
		/// </summary>
		public void SetAllBonusUsedInLevelCount(int count)
		{
			AsyncStorage2<SharedStorage>.Change<FinishStorage>((ref FinishStorage storage) => 
				storage.AllBonusUsedInLevelCount = count, false);
		}

		int Match3GlobalEnvironment.IExtensionProvider.GetAllBonusUsedInLevelCount()
		{
			return AsyncStorage2<SharedStorage>.Instance.Get<FinishStorage>().AllBonusUsedInLevelCount;
		}

		void Match3GlobalEnvironment.IExtensionProvider.IncCollectedSoupDrops(int count)
		{ }

		/// <summary>
		/// Submits a change that leaves every FinishStorage field as it is, passing true as the
		/// flag argument where the FinishStorage setters above pass false.
		/// </summary>
		void Match3GlobalEnvironment.IExtensionProvider.OnFinishMatch3()
		{
			AsyncStorage2<SharedStorage>.Change<FinishStorage>((ref FinishStorage storage) =>
			{}, true);
		}

		void Match3GlobalEnvironment.IExtensionProvider.OnPlayBoardUpdating(float delta, Cell[,] cells)
		{
		}

		void Match3GlobalEnvironment.IExtensionProvider.SubscribeOnOrientationChanged(Action onOrientationChanged)
		{
			Game.Window.Subscribe(onOrientationChanged);
		}

		void Match3GlobalEnvironment.IExtensionProvider.UnsubscribeOnOrientationChanged(Action onOrientationChanged)
		{
			Game.Window.Unsubscribe(onOrientationChanged);
		}

		/// <summary>
		/// Attaches to the helper created for Storage; FinishStorage changes go through the
		/// separate pair below.
		/// </summary>
		void Match3GlobalEnvironment.IExtensionProvider.SubscribeOnProgressChanged(Action onProgressChanged)
		{
			storageChangedAdapter.Subscribe(onProgressChanged);
		}

		void Match3GlobalEnvironment.IExtensionProvider.UnsubscribeOnProgressChanged(Action onProgressChanged)
		{
			storageChangedAdapter.Unsubscribe(onProgressChanged);
		}

		void Match3GlobalEnvironment.IExtensionProvider.FinishSubscribed(Action onProgressChanged)
		{
			finishStorageChangedAdapter.Subscribe(onProgressChanged);
		}

		void Match3GlobalEnvironment.IExtensionProvider.FinishUnsubscribe(Action onProgressChanged)
		{
			finishStorageChangedAdapter.Unsubscribe(onProgressChanged);
		}

		#region Sound player

		/// <summary>
		/// A null file name is passed through as null, because Path.Combine throws
		/// ArgumentNullException on null. A name such as "pop.ogg" is joined to DataSoundsPath with
		/// the platform directory separator. If the name is a rooted path, Path.Combine returns it
		/// unchanged.
		/// </summary>
		Sound Match3GlobalEnvironment.IExtensionProvider.PlaySound(
			string soundFile,
			string polyphonicGroup,
			float pan,
			int polyphonicMinInterval,
			float pitch,
			float priority,
			float volume,
			bool looped,
			Func<bool> pauseChecker,
			Func<bool> stopChecker)
		{
			return SoundManager.Instance.PlayEffect(
				soundFile != null ? Path.Combine(DataSoundsPath, soundFile) : null,
				polyphonicGroup,
				pan,
				polyphonicMinInterval,
				pitch,
				priority,
				volume,
				looped,
				pauseChecker,
				stopChecker);
		}

		Sound Match3GlobalEnvironment.IExtensionProvider.PlayMusic(
			string musicName,
			bool looped,
			float volume)
		{
			return SoundManager.Instance.PlayMusic(
				musicName != null ? Path.Combine(DataMusicPath, musicName) : null,
				looped,
				volume);
		}

		/// <summary>
		/// Jingles come from the music folder, not the sounds folder.
		/// </summary>
		Sound Match3GlobalEnvironment.IExtensionProvider.PlayJingle(
			string soundFile)
		{
			return SoundManager.Instance.PlayJingle(
				soundFile != null ? Path.Combine(DataMusicPath, soundFile) : null);
		}

		/// <summary>
		/// Returns the sound manager's ActiveAmbientPath, read after the call, rather than echoing
		/// ambientName.
		/// </summary>
		string Match3GlobalEnvironment.IExtensionProvider.PlayAmbient(
			string ambientName)
		{
			SoundManager.Instance.PlayAmbient(
				ambientName != null ? Path.Combine(DataAmbientPath, ambientName) : null);
			return SoundManager.Instance.ActiveAmbientPath;
		}

		/// <summary>
		/// No voice playback: every call returns null, and the arguments are ignored.
		/// </summary>
		Sound Match3GlobalEnvironment.IExtensionProvider.PlayVoice(
			string name,
			bool looping,
			float priority,
			float fadeinTime,
			bool paused,
			float volume,
			float pan,
			float pitch)
		{
			return null;
		}

		/// <summary>
		/// Takes back the name and Sound pair that StopMusic returned.
		/// </summary>
		void Match3GlobalEnvironment.IExtensionProvider.ResumeMusic((string musicName, Sound sound) savedMusic)
		{
			SoundManager.Instance.ResumeMusic(savedMusic);
		}

		(string name, Sound sound) Match3GlobalEnvironment.IExtensionProvider.StopMusic(float fadeoutTime)
		{
			return SoundManager.Instance.StopMusic(fadeoutTime);
		}

		#endregion Sound player

		/// <summary>
		/// A host request while a tutorial is tracked logs a warning and removes the old fragment
		/// immediately. The new fragment is then added to the current activity as an independent
		/// fragment and returned as the dialog host.
		/// </summary>
		ITutorialDialogHost Match3GlobalEnvironment.IExtensionProvider.CreateTutorialDialogHost()
		{
			if (activeMatch3Tutorial != null)
			{
				Log.Instance.Warning("Suppressed tutorial with text \"{???}\"");
				activeMatch3Tutorial.RemoveFromActivityImmediately();
				activeMatch3Tutorial = null;
			}

			activeMatch3Tutorial = FragmentMatch3TutorialLegacy.Create();

			ActivityManager.Instance.GetActivity().
				AddFragment(activeMatch3Tutorial, Activity.AddMode.Normal, Fragment.BehaviourType.Independent);
			return activeMatch3Tutorial;
		}

		void Match3GlobalEnvironment.IExtensionProvider.OnGameProgressChanged()
		{ }

		/// <summary>
		/// Skipped when no analytics instance exists; the step is reported with true.
		/// </summary>
		void Match3GlobalEnvironment.IExtensionProvider.OnTutorialStepComplete(string tutorialId)
		{
			SolvelixAnalytics.Instance?.OnTutorialStepCompleted(tutorialId, true);
		}

		void Match3GlobalEnvironment.IExtensionProvider.OnGoalsShowing()
		{ }

		/// <summary>
		/// Returns the flag unchanged.
		/// </summary>
		bool Match3GlobalEnvironment.IExtensionProvider.ProcessLoseLifeFlag(bool loseLife)
		{
			return loseLife;
		}

		/// <summary>
		/// Serializable wrapper around LevelAttempt: the three serialized properties read and write
		/// the inner object, so its fields are stored through this wrapper. The parameterless
		/// constructor gives deserialization a fresh inner LevelAttempt to fill.
		/// </summary>
		private class GameProgressLevelAttempt
		{
			private readonly LevelAttempt inner;

			[YuzuMember]
			public bool IsPunishedForGreediness
			{
				get => inner.IsPunishedForGreediness;
				set => inner.IsPunishedForGreediness = value;
			}

			[YuzuMember]
			public bool IsPlayerGreedy
			{
				get => inner.IsPlayerGreedy;
				set => inner.IsPlayerGreedy = value;
			}

			[YuzuMember]
			public int Attempt
			{
				get => inner.Attempt;
				set => inner.Attempt = value;
			}

			public GameProgressLevelAttempt()
			{
				inner = new LevelAttempt();
			}

			public GameProgressLevelAttempt(
				bool isPunishedForGreediness,
				bool isPlayerGreedy,
				int attempt)
			{
				inner = new LevelAttempt
				{
					IsPunishedForGreediness = isPunishedForGreediness,
					IsPlayerGreedy = isPlayerGreedy,
					Attempt = attempt,
				};
			}

			/// <summary>
			/// Keeps the given reference rather than a copy, so changes through the wrapper reach
			/// the caller's LevelAttempt.
			/// </summary>
			public GameProgressLevelAttempt(LevelAttempt inner)
			{
				this.inner = inner;
			}

			public LevelAttempt GetInner()
			{
				return inner;
			}

			/// <summary>
			/// Copies through LevelAttempt.Clone, so the clone and the original do not share an
			/// inner object.
			/// </summary>
			public GameProgressLevelAttempt Clone()
			{
				return new GameProgressLevelAttempt(inner.Clone());
			}
		}

		/// <summary>
		/// Shared-storage progress. Clone replaces the nested wrappers and the dictionary after
		/// MemberwiseClone, which alone would leave the copy sharing them with the original.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public GameProgressLevelAttempt LastLevelLoseInfoStorage = new GameProgressLevelAttempt();
			[YuzuMember]
			public GameProgressLevelAttempt LastLevelWinInfoStorage = new GameProgressLevelAttempt();
			[YuzuMember]
			public Dictionary<string, int> PassedAdaptiveHintsCounter = new Dictionary<string, int>();

			void IAsyncStorage2Member.OnChanged()
			{ }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var s = (Storage)MemberwiseClone();
				s.LastLevelLoseInfoStorage = LastLevelLoseInfoStorage.Clone();
				s.LastLevelWinInfoStorage = LastLevelWinInfoStorage.Clone();
				s.PassedAdaptiveHintsCounter = new Dictionary<string, int>(PassedAdaptiveHintsCounter);
				return s;
			}
		}

		/// <summary>
		/// The dictionary is copied in Clone; the int counter is already copied by MemberwiseClone.
		/// </summary>
		private class FinishStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public Dictionary<string, int> CollectedItemCount = new Dictionary<string, int>();
			[YuzuMember]
			public int AllBonusUsedInLevelCount = 0;

			void IAsyncStorage2Member.OnChanged()
			{ }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var s = (FinishStorage)MemberwiseClone();
				s.CollectedItemCount = new Dictionary<string, int>(CollectedItemCount);
				return s;
			}
		}

		/// <summary>
		/// The getter hands out the inner LevelAttempt held by storage, not a copy. The setter
		/// turns null into a fresh LevelAttempt and wraps a non-null value without copying it.
		/// </summary>
		LevelAttempt Match3GlobalEnvironment.IExtensionProvider.LastLevelLoseInfoStorage
		{
			get
			{
				return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().
					LastLevelLoseInfoStorage.GetInner();
			}
			set
			{
				AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
					storage.LastLevelLoseInfoStorage = (value == null)
						? new GameProgressLevelAttempt(new LevelAttempt())
						: new GameProgressLevelAttempt(value), true);
			}
		}

		LevelAttempt Match3GlobalEnvironment.IExtensionProvider.LastLevelWinInfoStorage
		{
			get
			{
				return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().
					LastLevelWinInfoStorage.GetInner();
			}
			set
			{
				AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
					storage.LastLevelWinInfoStorage = (value == null)
						? new GameProgressLevelAttempt(new LevelAttempt())
						: new GameProgressLevelAttempt(value), true);
			}
		}

		/// <summary>
		/// Kept in local storage rather than shared storage. A shallow clone copies its single bool
		/// field; it defaults to true.
		/// </summary>
		private class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool IsComplimentsVisible = true;

			void IAsyncStorage2Member.OnChanged()
			{ }

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				return (LocalStorage)MemberwiseClone();
			}
		}

		bool Match3GlobalEnvironment.IExtensionProvider.IsComplimentsVisible
		{
			get
			{
				return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().IsComplimentsVisible;
			}
			set
			{
				AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) =>
					storage.IsComplimentsVisible = value, true);
			}
		}

		bool Match3GlobalEnvironment.IExtensionProvider.IsWonConditionsResettingEnabled()
		{
			return false;
		}

		#endregion Match3GlobalEnvironment.IExtensionProvider

		#region PowerUps.IExtensionProvider
		/// <summary>
		/// Explicit accessors forward to the private event, which the handler hooked up in the
		/// instance Activate raises.
		/// </summary>
		event Action<PowerUpType> PowerUps.IExtensionProvider.CountChanged
		{ add { PowerUpCountChanged += value; } remove { PowerUpCountChanged -= value; } }

		private event Action<PowerUpType> PowerUpCountChanged;

		/// <summary>
		/// Returns 0 for a legacy type with no host mapping.
		/// </summary>
		int PowerUps.IExtensionProvider.GetCount(PowerUpType type)
		{
			var powerUpType = Match3PowerUpTypesManager.Instance.GetPowerUpTypeByLegacy(type);
			if (powerUpType == null)
				return 0;

			return PlayerInventory.Instance.GetPowerUpItem(powerUpType).Count;
		}

		/// <summary>
		/// Integer division truncates: a valueness of 7 with a LegacyPurchaseCount of 3 gives level
		/// 2. A LegacyPurchaseCount of 0 throws DivideByZeroException.
		/// </summary>
		int PowerUps.IExtensionProvider.GetInvestmentLevel(PowerUpType type)
		{
			var powerUpType = Match3PowerUpTypesManager.Instance.GetPowerUpTypeByLegacy(type);
			return powerUpType.PurchaseConditions.GetValuenessImmediately() / powerUpType.LegacyPurchaseCount;
		}

		/// <summary>
		/// Consumes one unit of the mapped host power-up per call.
		/// </summary>
		void PowerUps.IExtensionProvider.Spend(PowerUpType type)
		{
			var powerUpType = Match3PowerUpTypesManager.Instance.GetPowerUpTypeByLegacy(type);
			PlayerInventory.Instance.ConsumePowerUp(powerUpType, 1);
		}
		#endregion PowerUps.IExtensionProvider

		#region PowerUps.IExtensionProvider<Match3BoardContext> Члены

		/// <summary>
		/// Checks every PowerUpType value in the order Enum.GetValues returns. A value is kept when
		/// it maps to a host type whose inventory item is Available. The context argument is not
		/// consulted, and each call returns a new list.
		/// </summary>
		List<PowerUpType> PowerUps<Match3BoardContext>.IExtensionProvider.GetUnlocked(Match3BoardContext context)
		{
			bool IsUnlocked(PowerUpType powerUpType)
			{
				var match3PowerUpType = Match3PowerUpTypesManager.Instance.GetPowerUpTypeByLegacy(powerUpType);
				if (match3PowerUpType == null)
					return false;

				return PlayerInventory.Instance.GetPowerUpItem(match3PowerUpType).Available;
			}

			return ((PowerUpType[])Enum.GetValues(typeof(PowerUpType))).Where(IsUnlocked).ToList();
		}

		Match3BoardContext PowerUps<Match3BoardContext>.IExtensionProvider.DefaultContext
		{
			get { return Match3BoardContext.Default; }
		}

		/// <summary>
		/// The fragment name comes from gameSettings. In the load callback, a missing fragment, an
		/// unmapped power-up or a null inventory item ends the work before AddFragment, so such a
		/// fragment is never shown. Otherwise the fragment is added with the power-up type and view
		/// as arguments before the item fills it.
		/// </summary>
		void PowerUps<Match3BoardContext>.IExtensionProvider.ShowPowerUpAvailableInfo(PowerUpType powerUpType, Widget view)
		{
			Game.Root.LoadInGameAssetAsync<Fragment>(gameSettings.GetValueOrDefault<string>(Settings.FragmentPowerUpAvailabilityInfo), fragment =>
			{
				if (fragment == null)
					return;

				var match3PowerUpType = Match3PowerUpTypesManager.Instance.GetPowerUpTypeByLegacy(powerUpType);
				if (match3PowerUpType == null)
					return;

				var powerUpItem = PlayerInventory.Instance.GetPowerUpItem(match3PowerUpType);
				if (powerUpItem == null)
					return;

				ActivityManager.Instance.GetActivity().AddFragment(
					fragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent,
					new object[] { powerUpType, view }, null);
				powerUpItem.ShowAvailabilityInfo(fragment);
			}, true, false, null, 0.2);
		}
		#endregion PowerUps.IExtensionProvider<Match3BoardContext> Члены

		#region TutorialTypeExtensions.IExtensionProvider Члены
		bool TutorialTypeExtensions.IExtensionProvider.IsTutorialsEnabled()
		{
			return Match3TutorialsManager.Instance.IsTutorialsEnabled();
		}

		bool TutorialTypeExtensions.IExtensionProvider.IsShowTutorialsEveryTime()
		{
			return Match3TutorialsManager.Instance.IsShowTutorialsEveryTime();
		}

		/// <summary>
		/// The int is converted to a legacy tutorial type; an unknown tutorial counts as not shown,
		/// and shown means the item's Stat is Passed.
		/// </summary>
		bool TutorialTypeExtensions.IExtensionProvider.IsShown(int tutorialType)
		{
			Match3TutorialsManager.Item item = Match3TutorialsManager.Instance.GetItem(Match3TutorialsManager.Instance.ConvertIntToLegacyType(tutorialType));
			if (item == null)
				return false;

			return item.Stat == Match3TutorialsManager.ItemStat.Passed;
		}

		/// <summary>
		/// Does nothing when the converted type has no item; the same holds for Reset below.
		/// </summary>
		void TutorialTypeExtensions.IExtensionProvider.SetAsShown(int tutorialType)
		{
			Match3TutorialsManager.Instance.GetItem(Match3TutorialsManager.Instance.ConvertIntToLegacyType(tutorialType))?.Pass();
		}

		void TutorialTypeExtensions.IExtensionProvider.Reset(int tutorialType)
		{
			Match3TutorialsManager.Instance.GetItem(Match3TutorialsManager.Instance.ConvertIntToLegacyType(tutorialType))?.Reset();
		}
		#endregion TutorialTypeExtensions.IExtensionProvider Члены

		#region TutorialTypeExtensions.IExtensionProvider<Match3BoardContext> Члены
		/// <summary>
		/// Availability and readiness depend only on the context seeker; the board context is not
		/// consulted, and an unknown tutorial gives false.
		/// </summary>
		bool TutorialTypeExtensions<Match3BoardContext>.IExtensionProvider.IsAvailable(int tutorialType, Match3BoardContext context, IContextSeeker contextSeeker)
		{
			Match3TutorialsManager.Item item = Match3TutorialsManager.Instance.GetItem(Match3TutorialsManager.Instance.ConvertIntToLegacyType(tutorialType));
			if (item == null)
				return false;

			return item.IsAvailable(contextSeeker);
		}

		bool TutorialTypeExtensions<Match3BoardContext>.IExtensionProvider.IsReadyToAppear(int tutorialType, Match3BoardContext context, IContextSeeker contextSeeker)
		{
			Match3TutorialsManager.Item item = Match3TutorialsManager.Instance.GetItem(Match3TutorialsManager.Instance.ConvertIntToLegacyType(tutorialType));
			if (item == null)
				return false;

			return item.IsReadyToAppear(contextSeeker);
		}
		/// <summary>
		/// Returns false for every tutorial type and context.
		/// </summary>
		bool TutorialTypeExtensions<Match3BoardContext>.IExtensionProvider.IsAllowedKB(int tutorialType, Match3BoardContext context)
		{
			return false;
		}

		/// <summary>
		/// Returns a new empty dictionary on each call, so the engine receives no tutorial
		/// coroutines from here.
		/// </summary>
		Dictionary<TutorialType, IEnumerator<object>> Match3GlobalEnvironment.IExtensionProvider.GetTutorials(
			ITutorialsEnvironment environment)
		{
			return new Dictionary<TutorialType, IEnumerator<object>>();
		}

		Match3TutorialTiming Match3GlobalEnvironment.IExtensionProvider.GetTutorialTiming(TutorialType tutorialType)
		{
			return Match3TutorialsManager.Instance.GetTiming(tutorialType);
		}
		#endregion TutorialTypeExtensions.IExtensionProvider<Match3BoardContext> Члены
	}
}
