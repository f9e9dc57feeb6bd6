/*
 * Sends tutorial queries from the TutorialType enum to pluggable providers, keyed by the enum's
 * integer value. The generic class handles checks that need a match-3 context, and the plain class
 * handles shown state and settings. Each provider must be assigned before its methods run. Because
 * the generic provider is static, a separate one is held for each Match3Context type argument.
 */
using Cyvinix.Core1.Common.Utils;

namespace Match3.Game.Tutorial
{
	public static class TutorialTypeExtensions<Match3Context>
	{
		public static IExtensionProvider ExtensionProvider { private get; set; }

		public static bool IsAvailable(TutorialType tutorialType, Match3Context context, IContextSeeker contextSeeker)
		{
			return ExtensionProvider.IsAvailable((int)tutorialType, context, contextSeeker);
		}

		public static bool IsReadyToAppear(TutorialType tutorialType, Match3Context context, IContextSeeker contextSeeker)
		{
			return ExtensionProvider.IsReadyToAppear((int)tutorialType, context, contextSeeker);
		}

		public static bool IsAllowedKB(TutorialType tutorialType, Match3Context context, IContextSeeker contextSeeker)
		{
			return ExtensionProvider.IsAllowedKB((int)tutorialType, context);
		}

		public interface IExtensionProvider
		{
			bool IsAvailable(int tutorialType, Match3Context context, IContextSeeker contextSeeker);
			bool IsReadyToAppear(int tutorialType, Match3Context context, IContextSeeker contextSeeker);
			bool IsAllowedKB(int tutorialType, Match3Context context);
		}
	}

	public static class TutorialTypeExtensions
	{
		public static IExtensionProvider ExtensionProvider { private get; set; }

		public static bool IsShown(this TutorialType tutorialType)
		{
			// Disabled tutorials count as already shown, so none of them appears. The every-time
			// setting overrides both checks and reports not shown: with tutorials enabled, a
			// tutorial shown before and every-time on, the result is false.
			var result = ExtensionProvider.IsShown((int)tutorialType) || !ExtensionProvider.IsTutorialsEnabled();
			if (ExtensionProvider.IsShowTutorialsEveryTime()) {
				result = false;
			}
			return result;
		}

		public static void SetAsShown(this TutorialType tutorialType)
		{
			ExtensionProvider.SetAsShown((int)tutorialType);
		}

		public static void Reset(this TutorialType tutorialType)
		{
			ExtensionProvider.Reset((int)tutorialType);
		}

		public interface IExtensionProvider
		{
			bool IsTutorialsEnabled();
			bool IsShowTutorialsEveryTime();
			bool IsShown(int tutorialType);
			void SetAsShown(int tutorialType);
			void Reset(int tutorialType);
		}
	}
}
