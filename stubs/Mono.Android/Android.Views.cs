// Stand-in for the Android device (Android.Views): views and windows the code can name; nothing is drawn.
using System;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		CenterHorizontal = 1,
		Top = 48,
	}

	[Flags]
	public enum SystemUiFlags
	{
		HideNavigation = 2,
		Fullscreen = 4,
		LayoutStable = 256,
		LayoutHideNavigation = 512,
		ImmersiveSticky = 4096,
	}

	[Flags]
	public enum StatusBarVisibility
	{
		Visible = 0,
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 128,
	}

	public partial class View : Java.Lang.Object
	{
	}

	public partial class Window : Java.Lang.Object
	{
		public const int IdAndroidContent = 16908290;
	}
}
