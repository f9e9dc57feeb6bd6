/*
 * Provides the one game of the test run. Ensure creates it under a lock, installs it as the native
 * environment and the game extension, and then runs frames until the game reports OnGameStart.
 * During startup the game calls back the extension members in turn. Most of them just record their
 * name in Calls; others set up storage in a per-run temp folder, an asset bundle holding a Splash
 * file, ActivityManager and RewardsManager. Other test classes call Ensure first and then advance
 * the game with Frame, whose updates are forwarded to ActivityManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.Native;
using Cyvinix.Core2.Common.PlatformInfo;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;

/// <summary>
/// The one Game of the test run, started as the program starts it, with an extension that
/// records the calls it gets. Frames are run by the window's host loop.
/// </summary>
public class TestGame : IGameExtension, GameInput.IExtension, INativeEnvironment
{
	/// <summary>
	/// Names of the callbacks in the order the game made them; Ensure looks for OnGameStart here to
	/// know startup finished.
	/// </summary>
	public static readonly List<string> Calls = new List<string>();
	private static readonly object sync = new object();
	private static TestGame instance;

	/// <summary>
	/// A fresh folder for each run under the temp path, named by a Guid in "N" form (32 hex digits,
	/// no hyphens); storage, the bundle and other tests' asset folders go under it.
	/// </summary>
	public static string Folder { get; } = Path.Combine(Path.GetTempPath(), "core2-tests", Guid.NewGuid().ToString("N"));

	/// <summary>
	/// Safe to call from every test class: the lock makes concurrent callers wait, and any later
	/// call returns at once.
	/// </summary>
	public static void Ensure()
	{
		lock (sync) {
			if (instance != null)
				return;
			instance = new TestGame();
			NativeEnvironment.Initialize(instance);
			Game.Activate(instance);
			// It stops at the first frame after OnGameStart is recorded, or after 10 frames; if
			// the game has not started by then, it returns without an error.
			for (int i = 0; i < 10 && !Calls.Contains(nameof(OnGameStart)); i++)
				Frame();
		}
	}

	/// <summary>
	/// Each frame advances the game by 0.02 s, which is 50 frames per second of game time.
	/// </summary>
	public static void Frame() => Game.Window.DirectWindow.ProcessFrame(0.02f);

	GameEnvironmentConfig IGameExtension.OnGetGameEnvironment()
	{
		Calls.Add(nameof(IGameExtension.OnGetGameEnvironment));
		return new GameEnvironmentConfig("Core2Tests", 1, "Tests", "Dictionary.txt", new Size(1024, 768));
	}

	void IGameExtension.OnEnvironmentSetup() => Calls.Add(nameof(IGameExtension.OnEnvironmentSetup));

	GameInput.IExtension IGameExtension.OnGetInputExtension() => this;

	void IGameExtension.OnInitializeLogging() => Calls.Add(nameof(IGameExtension.OnInitializeLogging));

	void IGameExtension.OnInitializeStorages()
	{
		Calls.Add(nameof(IGameExtension.OnInitializeStorages));
		// The folder must exist before the shared storage file is placed in it.
		Directory.CreateDirectory(Folder);
		SharedStorage.Activate(Path.Combine(Folder, "Shared.json"), () => new Lime.Persistence(), Lime.Persistence.Format.Json, false, 0);
	}

	void IGameExtension.OnInitializeAssetBundle()
	{
		Calls.Add(nameof(IGameExtension.OnInitializeAssetBundle));
		var bundle = new UnpackedAssetBundle(Path.Combine(Folder, "Bundle"));
		AssetBundle.Current = bundle;
		// Creates or overwrites the file named by OnGetFirstSplashFrame; its two bytes "{}" form
		// an empty JSON object.
		using var stream = bundle.OpenFile("Splash", FileMode.Create);
		stream.Write(new byte[] { (byte)'{', (byte)'}' });
	}

	void IGameExtension.OnFirstFastInitializing() => Calls.Add(nameof(IGameExtension.OnFirstFastInitializing));

	(string, string, string) IGameExtension.OnGetFirstSplashFrame() => ("Splash", "Default", "Start");

	IEnumerator<object> IGameExtension.OnInalienableInitializing()
	{
		Calls.Add(nameof(IGameExtension.OnInalienableInitializing));
		// ActivityManager is activated only after this step resumes from its first yield, using
		// the game's root and window.
		yield return null;
		ActivityManager.Activate(Game.Instance, Game.Root, Game.Window);
	}

	IEnumerator<object> IGameExtension.OnAdditionalInitializing()
	{
		Calls.Add(nameof(IGameExtension.OnAdditionalInitializing));
		// The reward tests rely on RewardsManager.Instance existing once startup is done.
		RewardsManager.Activate();
		yield break;
	}

	void IGameExtension.OnLoadFonts() => Calls.Add(nameof(IGameExtension.OnLoadFonts));

	public void OnGameStart() => Calls.Add(nameof(OnGameStart));

	void IGameExtension.OnFrameUpdating(float frameDelta, float gameDelta, float speedUpDelta)
	{
		Calls.Add(nameof(IGameExtension.OnFrameUpdating));
		// This forwarding is what lets activities and their fragments advance on each Frame.
		ActivityManager.Instance.OnFrameUpdating(frameDelta);
	}

	void IGameExtension.OnFrameUpdated(float frameDelta, float gameDelta, float speedUpDelta) => Calls.Add(nameof(IGameExtension.OnFrameUpdated));

	void IGameExtension.OnRootRendered() => Calls.Add(nameof(IGameExtension.OnRootRendered));

	void IGameExtension.OnRootAfterEndFrame() => Calls.Add(nameof(IGameExtension.OnRootAfterEndFrame));

	void IGameExtension.OnBackButtonPressed(BackButtonEventArgs eventArgs) => ActivityManager.Instance.OnBackButtonPressed(eventArgs);

	Cyvinix.Core1.Common.Utils.SubscriptionHelper GameInput.IExtension.ThresholdChanged { get; } =
		new Cyvinix.Core1.Common.Utils.BasicSubscriptionHelper("ThresholdChanged@TestGame");

	/// <summary>
	/// Every threshold type gets the same 0.1 inch.
	/// </summary>
	float GameInput.IExtension.GetInchesThresholdValue(GameInput.ThresholdType thresholdType) => 0.1f;

	bool INativeEnvironment.IsLocalLocalizationDictionaryAllowed => false;

	Cyvinix.Core1.Common.Tools.RainbowMenu.MenuSizeType INativeEnvironment.CheatMenuSizeType => default;

	IEnumerable<CheatAction> INativeEnvironment.OnGetCheatActions() => new CheatAction[0];

	PlatformInfoManager.INativeEnvironment INativeEnvironment.BuildPlatformInfoEnvironment() => null;

	void INativeEnvironment.OnInitializing() { }

	void INativeEnvironment.SetupDefaultNativeWindow(GameWindow window) { }
}
