namespace Quarenia.CrashReporting.Android
{
	using System;
	using System.Collections.Generic;
	using Firebase.Crashlytics;

	/// <summary>
	/// Sends the log, crashes and non-fatal exceptions to Crashlytics. Before each report the
	/// custom keys from the given provider are set, so the report carries the state at that time;
	/// a null provider sets none.
	/// </summary>
	public class CrashlyticsReporter : CommonCrashReporter
	{
		private readonly Func<IEnumerable<(string key, string value)>> customKeysProvider;

		public CrashlyticsReporter(bool crashOnTaskException, Func<IEnumerable<(string, string)>> customKeysProvider) : base(crashOnTaskException)
		{
			this.customKeysProvider = customKeysProvider;
		}

		public override void Log(string message)
		{
			FirebaseCrashlytics.Instance.Log(message);
		}

		public override void ReportLog()
		{
			FirebaseCrashlytics.Instance.SendUnsentReports();
		}

		public override void ReportCrash(Exception e)
		{
			this.ReportNonFatalException(e);
			this.ReportLog();
		}

		public override void ReportNonFatalException(Exception e)
		{
			this.SetCustomKeys();
			FirebaseCrashlytics.Instance.RecordException(e);
		}

		public override void ForceCrash()
		{
			throw new InvalidOperationException("Crash forced by " + nameof(CrashlyticsReporter));
		}

		private void SetCustomKeys()
		{
			var keys = this.customKeysProvider?.Invoke();
			if (keys == null) { return; }

			foreach (var (key, value) in keys)
			{
				FirebaseCrashlytics.Instance.SetCustomKey(key, value);
			}
		}
	}
}
