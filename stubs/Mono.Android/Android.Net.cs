// Stand-in for the Android device (Android.Net): its network is this machine's.
using System.Net.NetworkInformation;

namespace Android.Net
{
	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1,
	}

	// The device's network is this machine's: connected while any of its interfaces is up.
	public partial class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => NetworkInterface.GetIsNetworkAvailable () ? new NetworkInfo { IsConnected = true, Type = ConnectivityType.Wifi } : null;
	}

	public partial class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected { get; set; }
		public ConnectivityType Type { get; set; }
	}
}
