// Stand-in for the Firebase app service (Firebase): there is no Firebase project off a device, so setting up does nothing.
using Android.Content;

namespace Firebase
{
	public partial class FirebaseApp
	{
		public static FirebaseApp InitializeApp(Context context)
		{
			return new FirebaseApp();
		}
	}
}
