// Stand-in for the Firebase Crashlytics crash-reporting service: there is no Crashlytics backend off a device, so nothing is recorded or sent.
using System;

namespace Firebase.Crashlytics
{
	public partial class FirebaseCrashlytics
	{
		public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

		public void Log(string message)
		{
		}

		public void SetCustomKey(string key, string value)
		{
		}

		public void RecordException(Exception exception)
		{
		}

		public void SendUnsentReports()
		{
		}
	}
}
