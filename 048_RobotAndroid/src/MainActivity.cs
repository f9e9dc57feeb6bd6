/*
 * Serves as the app's launcher activity and connects the Android lifecycle to a cross-platform
 * game. The static constructor creates an ActivityDelegate with a callback that starts the Lime
 * application, keeps the screen on, sets up each library's native environment and then activates
 * the game. Each lifecycle override calls the base implementation first and then forwards the
 * event to ActivityDelegate.Instance. Back presses go to the game first, then to the delegate, and
 * only then to the default handling. Regaining window focus reapplies immersive fullscreen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Cyvinix.Core1.Android;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core2.Android;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Native;
using Cyvinix.Core2.Common.GameSystem;
using CyvaNex.Android;
using CyvaNex.Common.Native;
using Cyvinix.Solvelix.Android;
using Cyvinix.Solvelix.Common.Native;
using Quarenia.Common.Initializer;
using Quarenia.Native.Android;
using Lime;
using Robot.Layer2.Android;
using Robot.Layer2.Common.Native;
using Robot.Layer3.Android;
using Robot.Layer3.Common.Native;
using Robot.Layer4.Android;
using Robot.Layer4.Common;
using Robot.Layer4.Common.Native;
using Match3.Game.Common;
using Match3.Game.Common.Native;
using Match3.Game.Mobile;
using Activity = Android.App.Activity;

namespace Robot.Android
{
	/// <summary>
	/// Because of the listed ConfigurationChanges, Android reports size, keyboard and orientation
	/// changes to the running activity instead of recreating it, so the static setup and the game
	/// state survive rotation.
	/// </summary>
	[Activity(MainLauncher = true, Theme = "@style/Theme.AppCompat.Light.Robot", ResizeableActivity = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
	public class MainActivity : Activity
	{
		static MainActivity()
		{
			// Raises the thread pool minimums to 4 worker and 8 I/O threads, so that many can
			// start on demand without the pool's usual ramp-up delay.
			System.Threading.ThreadPool.SetMinThreads(4, 8);
			// The callback reads ActivityDelegate.Instance.Activity and its Window, so an activity
			// must already be attached to the delegate when the callback runs.
			new ActivityDelegate(() => {
                Lime.Application.Initialize(new ApplicationOptions
                {
                    DecodeAudioInSeparateThread = false,
                    RenderingBackend = RenderingBackend.OpenGLES2,
                });
                ActivityDelegate.Instance.Activity.Window.AddFlags(global::Android.Views.WindowManagerFlags.KeepScreenOn);
                QuareniaInitializer.Instance.Native(ActivityDelegate.Instance.Activity, new CyvaNex.Android.Quarenia.QuareniaActivityDelegate());
                // The four numbers and the settings file name are passed through unchanged to the
                // Android environment constructor.
                Cyvinix.Core1.Common.Native.NativeEnvironment.Initialize(new Cyvinix.Core1.Android.NativeEnvironment(ActivityDelegate.Instance, 2131427455, 2131230825, 2131230838, 2131231250, "BuildInSettings.json"));
                Cyvinix.Core2.Common.Native.NativeEnvironment.Initialize(new Cyvinix.Core2.Android.NativeEnvironment());
                CyvaNex.Common.Native.NativeEnvironment.Initialize(new CyvaNex.Android.NativeEnvironment());
                Cyvinix.Solvelix.Common.Native.NativeEnvironment.Initialize(new Cyvinix.Solvelix.Android.NativeEnvironment());
                Robot.Layer2.Common.Native.NativeEnvironment.Initialize(new Robot.Layer2.Android.NativeEnvironment());
                Robot.Layer3.Common.Native.NativeEnvironment.Initialize(new Robot.Layer3.Android.NativeEnvironment());
                Robot.Layer4.Common.Native.NativeEnvironment.Initialize(new Robot.Layer4.Android.NativeEnvironment());
                Match3.Game.Common.Native.NativeEnvironment.Initialize(new Match3.Game.Mobile.NativeEnvironment());
                // Activation comes after every native environment above is initialized, so the
                // game starts with all of them in place.
                Cyvinix.Core2.Common.GameSystem.Game.Activate(new RobotGame());
            });
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, global::Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
            // Results from activities started elsewhere reach the shared delegate only through
            // this forwarding.
            ActivityDelegate.Instance.OnActivityResult(requestCode, resultCode, data);
		}

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ActivityDelegate.Instance.OnCreate(this, bundle);
        }

        protected override void OnStart()
		{
			base.OnStart();
            ActivityDelegate.Instance.OnStart();
        }

		protected override void OnPause()
		{
			base.OnPause();
            ActivityDelegate.Instance.OnPause();
        }

		protected override void OnResume()
		{
			base.OnResume();
            ActivityDelegate.Instance.OnResume();
        }

		public override void OnLowMemory()
		{
			base.OnLowMemory();
            ActivityDelegate.Instance.OnLowMemory();
        }

		protected override void OnDestroy()
		{
			base.OnDestroy();
            ActivityDelegate.Instance.OnDestroy();
        }

		protected override void OnStop()
		{
			base.OnStop();
            ActivityDelegate.Instance.OnStop();
        }

        public override void OnBackPressed()
        {
            // A fresh args object is made per press, and the game sets Handled to consume the
            // press.
            var args = new BackButtonEventArgs();
            Cyvinix.Core2.Common.GameSystem.Game.Instance.OnBackButtonPressed(args);
            if (args.Handled)
            {
                return;
            }
            // A false return from the delegate means it did not use the press, so the default back
            // behavior runs.
            if (!ActivityDelegate.Instance.OnBackPressed())
            {
                base.OnBackPressed();
            }
        }

        public override void OnWindowFocusChanged(bool focus)
        {
            // Nothing is done on focus loss; on regaining focus the flags are set again so the
            // bars that were shown meanwhile are hidden once more.
            if (focus) {
                Window.DecorView.SystemUiVisibility = (global::Android.Views.StatusBarVisibility)(
                    global::Android.Views.SystemUiFlags.ImmersiveSticky |
                    global::Android.Views.SystemUiFlags.LayoutHideNavigation |
                    global::Android.Views.SystemUiFlags.LayoutStable |
                    global::Android.Views.SystemUiFlags.Fullscreen |
                    global::Android.Views.SystemUiFlags.HideNavigation);
            }
            
        }
    }
}
