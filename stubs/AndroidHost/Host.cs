// Stand-in for the Android host: creates the game's activity (048's MainActivity), raises its lifecycle, runs the engine's frames and hands on the back key and the touches.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Lime;
using Robot.Android;

namespace AndroidHost
{
	/// <summary>
	/// Android's part of a run: the activity is created, started and resumed; while it is in the
	/// foreground the engine's window gets its frames; it is paused and stopped when it leaves the
	/// foreground, and destroyed at the end.
	/// </summary>
	public class Host
	{
		public MainActivity Activity { get; private set; }

		public bool Foreground { get; private set; }

		public int Frames { get; private set; }

		public void Create()
		{
			System.Threading.SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
			// The resource assembly ships beside the app and is loaded with it; the package's
			// meta-data comes from the app's manifest.
			Assembly.Load("Assets.Android");
			// The app's own folders exist from its install on: data, local data and documents.
			foreach (var folder in new[] { System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolder.MyDocuments })
				Directory.CreateDirectory(System.Environment.GetFolderPath(folder, System.Environment.SpecialFolderOption.DoNotVerify));
			var android = XNamespace.Get("http://schemas.android.com/apk/res/android");
			var metaData = global::Android.App.Application.Context.PackageManager.GetApplicationInfo(null, 0).MetaData;
			foreach (var entry in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Descendants("meta-data"))
				metaData.PutString((string)entry.Attribute(android + "name"), (string)entry.Attribute(android + "value"));
			Activity = new MainActivity();
			Activity.PerformCreate(null);
			Activity.PerformStart();
			Activity.PerformResume();
			Activity.OnWindowFocusChanged(true);
			Foreground = true;
		}

		/// <summary>One frame of the engine's loop; none runs while the activity is in the background.</summary>
		public void Frame(float delta)
		{
			if (!Foreground)
				return;
			(Application.MainWindow as Window)?.ProcessFrame(delta);
			Frames++;
		}

		public void BackPressed() => Activity.OnBackPressed();

		/// <summary>A finger touches the screen at a point of the game's virtual screen (1024×768); the next frame sees it.</summary>
		public void TouchDown(Vector2 position)
		{
			TouchMove(position);
			Application.MainWindow.Input.SetMousePressed(true);
		}

		public void TouchMove(Vector2 position) => Application.MainWindow.Input.MousePosition = position;

		public void TouchUp() => Application.MainWindow.Input.SetMousePressed(false);

		public void ToBackground()
		{
			if (!Foreground)
				return;
			Activity.OnWindowFocusChanged(false);
			Activity.PerformPause();
			Activity.PerformStop();
			Foreground = false;
		}

		public void ToForeground()
		{
			if (Foreground)
				return;
			Activity.PerformStart();
			Activity.PerformResume();
			Activity.OnWindowFocusChanged(true);
			Foreground = true;
		}

		public void Destroy()
		{
			ToBackground();
			Activity.PerformDestroy();
		}
	}
}
