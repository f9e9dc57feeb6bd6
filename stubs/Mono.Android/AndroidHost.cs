// Stand-in for the Android device: the system's side of an activity's lifecycle, which the host stand-in (stubs/AndroidHost) calls in the order Android would.
using Android.OS;

namespace Android.App
{
	public partial class Activity
	{
		public void PerformCreate (Bundle savedInstanceState) => OnCreate (savedInstanceState);

		public void PerformStart () => OnStart ();

		public void PerformResume () => OnResume ();

		public void PerformPause () => OnPause ();

		public void PerformStop () => OnStop ();

		public void PerformDestroy () => OnDestroy ();
	}
}
