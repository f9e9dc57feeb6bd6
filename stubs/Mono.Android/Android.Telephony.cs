// Stand-in for the Android device (Android.Telephony): a device with no SIM card.

namespace Android.Telephony
{
	// No SIM card is in the device.
	public partial class TelephonyManager : Java.Lang.Object
	{
		public string SimCountryIso => null;
	}
}
