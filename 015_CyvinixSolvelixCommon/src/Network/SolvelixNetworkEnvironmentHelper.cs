/*
 * Exposes one fixed endpoint string through a read-only static property.
 */
namespace Cyvinix.Solvelix.Common.Network
{
	public static class SolvelixNetworkEnvironmentHelper
	{
		public static string IpV6ServerAddress { get; } = "https://geoinfo6.example/api/1/GeoIp";
	}
}
