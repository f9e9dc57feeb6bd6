/*
 * A platform-specific environment contract. It supplies localization and cheat-menu settings,
 * cheat actions and an optional platform-info environment, and gives hooks for initialization and
 * for setting up the default window.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using static Cyvinix.Core1.Common.Tools.RainbowMenu;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Cyvinix.Core2.Common.PlatformInfo;

namespace Cyvinix.Core2.Common.Native
{
	[UsedImplicitly]
	public interface INativeEnvironment
	{
		bool IsLocalLocalizationDictionaryAllowed { get; }
		MenuSizeType CheatMenuSizeType { get; }

		[NotNull]
		IEnumerable<CheatAction> OnGetCheatActions();

		[CanBeNull]
		PlatformInfoManager.INativeEnvironment BuildPlatformInfoEnvironment();

		void OnInitializing();

		void SetupDefaultNativeWindow(GameWindow window);
	}
}
