/*
 * Routes the global log into crash reporting. Errors and criticals are either rethrown as
 * exceptions, when the setting allows it, or reported as non-fatal with the current stack trace.
 * Other levels become crash-log entries. The crash cheat provider is also registered with the
 * cheats manager.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Quarenia.CrashReporting;
using Log = Cyvinix.Core1.Common.Log;

namespace CyvaNex.Common.CrashReporting
{
	public static class CrashReporting
	{
		private static LockHelper.ILock crashSystemCheatsLock;

		public enum BasicCrashSetting
		{
			IsCrashOnErrorAllowed
		}

		public static void SetupBasic(SettingsProvider<BasicCrashSetting> setting)
		{
			Log.Instance.OnNewMessage +=
				(level, message, rawMessage) =>
				{
					if (level == Log.Level.Error || level == Log.Level.Critical)
					{
						// A null provider or a false setting both mean no crash.
						if (setting?.GetValueOrDefault<bool>(BasicCrashSetting.IsCrashOnErrorAllowed) ?? false)
						{
							// Throwing here skips the non-fatal report below, so the error
							// surfaces as a real exception instead.
							throw new Exception(rawMessage);
						}

						CrashReportingSystem.Instance?.ReportNonFatalException(
							new NotThrowableException(rawMessage, Environment.StackTrace));
					}
					else
					{
						CrashReportingSystem.Instance?.Log(rawMessage);
					}
				};

			// Each call to SetupBasic adds another log handler and registers the provider again.
			CheatsManager.Instance?.AddCheatActionsProvider(new CrashReportingSystemCheatsProvider(),
				ref crashSystemCheatsLock);
		}
	}
}
