/*
 * Supplies the Android answers to the engine's native-environment queries: local localization
 * dictionaries are disallowed and the cheat menu is small. Initialization, default window setup
 * and cheat actions do nothing. Platform info comes from an Android implementation that fetches
 * the current activity each time it needs one.
 */
using System.Collections.Generic;
using static Cyvinix.Core1.Common.Tools.RainbowMenu;
using Cyvinix.Core2.Android.PlatformInfo;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.Native;
using Cyvinix.Core2.Common.PlatformInfo;
using Lime;

namespace Cyvinix.Core2.Android
{
	public class NativeEnvironment : INativeEnvironment
	{
		bool INativeEnvironment.IsLocalLocalizationDictionaryAllowed => false;
		MenuSizeType INativeEnvironment.CheatMenuSizeType => MenuSizeType.Small;

		void INativeEnvironment.OnInitializing()
		{

		}

		IEnumerable<CheatAction> INativeEnvironment.OnGetCheatActions()
		{
			yield break;
		}
		
		PlatformInfoManager.INativeEnvironment INativeEnvironment.BuildPlatformInfoEnvironment()
		{
			return new PlatformInfoNativeEnvironmentImpl(() => ActivityDelegate.Instance.Activity);
		}

		void INativeEnvironment.SetupDefaultNativeWindow(GameWindow window)
		{
		}
	}
}
