// Stand-in for the Android device: what the game's start (MainActivity, 048) calls; no device drives the activity, the host calls its lifecycle methods, and no window is drawn.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed partial class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public bool ResizeableActivity { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	public partial class Activity
	{
		Window window;

		public Window Window => window ??= new Window ();

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart ()
		{
		}

		protected virtual void OnResume ()
		{
		}

		protected virtual void OnPause ()
		{
		}

		protected virtual void OnStop ()
		{
		}

		protected virtual void OnDestroy ()
		{
		}

		public virtual void OnLowMemory ()
		{
		}

		// No task stack stands behind the activity, so a back press closes nothing.
		public virtual void OnBackPressed ()
		{
		}

		public virtual void OnWindowFocusChanged (bool hasFocus)
		{
		}
	}
}

namespace Android.Views
{
	public partial class View
	{
		public View ()
		{
		}

		public StatusBarVisibility SystemUiVisibility { get; set; }
	}

	public partial class Window
	{
		View decorView;

		public View DecorView => decorView ??= new View ();

		// No screen stays lit or dark here, so the flags change nothing.
		public void AddFlags (WindowManagerFlags flags)
		{
		}
	}
}

namespace Lime
{
	public partial class ActivityDelegate
	{
		public void OnActivityResult (int requestCode, Result resultCode, Intent data) => ActivityResult?.Invoke (requestCode, resultCode, data);

		public void OnResume () => Resumed?.Invoke (Activity);

		public void OnPause () => Paused?.Invoke (Activity);

		public void OnDestroy () => Destroying?.Invoke (Activity);

		// No plugin here takes the back press, so it is always left to the activity.
		public bool OnBackPressed () => false;
	}
}
