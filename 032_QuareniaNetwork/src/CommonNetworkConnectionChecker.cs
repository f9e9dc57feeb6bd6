/*
 * Reports connectivity from the platform's network availability check, and reports any available
 * network as Wifi because no actual connection type is detected.
 */
using System.Net.NetworkInformation;

namespace Quarenia.Network
{
	public class CommonNetworkConnectionChecker : INetworkConnectionChecker
	{
		public NetworkConnectionType GetConnectionType()
		{
			return GetIsNetworkAvailable()
				? NetworkConnectionType.Wifi
				: NetworkConnectionType.None;
		}

		public bool GetIsNetworkAvailable()
		{
			return NetworkInterface.GetIsNetworkAvailable();
		}
	}
}
