// Stand-in for the Android device (Google Play services): tasks hold their outcome; the device has no advertising id.
using Android.App;
using Android.Content;

namespace Android.Gms.Tasks
{
	public partial interface IOnSuccessListener
	{
		void OnSuccess (Java.Lang.Object result);
	}

	public partial interface IOnFailureListener
	{
		void OnFailure (Java.Lang.Exception e);
	}

	public partial interface IOnCanceledListener
	{
		void OnCanceled ();
	}

	// A finished task, never canceled: each listener added is told its outcome at once.
	public partial class Task : Java.Lang.Object
	{
		readonly Java.Lang.Object result;
		readonly Java.Lang.Exception exception;

		public Task (Java.Lang.Object result, Java.Lang.Exception exception = null)
		{
			this.result = result;
			this.exception = exception;
		}

		public Task AddOnSuccessListener (IOnSuccessListener listener)
		{
			if (exception == null)
				listener.OnSuccess (result);
			return this;
		}

		public Task AddOnSuccessListener (Activity activity, IOnSuccessListener listener) => AddOnSuccessListener (listener);

		public Task AddOnFailureListener (Activity activity, IOnFailureListener listener)
		{
			if (exception != null)
				listener.OnFailure (exception);
			return this;
		}

		public Task AddOnCanceledListener (Activity activity, IOnCanceledListener listener) => this;
	}
}

namespace Google.Ads.Identifier
{
	public partial class AdvertisingIdClient : Java.Lang.Object
	{
		public static Info GetAdvertisingIdInfo (Context context) => null;

		public partial class Info : Java.Lang.Object
		{
			public string Id { get; set; }
			public bool IsLimitAdTrackingEnabled { get; set; }
		}
	}
}
