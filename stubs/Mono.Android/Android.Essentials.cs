// Stand-in for the Android device: Xamarin.Essentials' Android entry point, which its net10.0 build lacks.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
	public static partial class Platform
	{
		public static void Init (Activity activity, Bundle bundle)
		{
		}
	}
}
