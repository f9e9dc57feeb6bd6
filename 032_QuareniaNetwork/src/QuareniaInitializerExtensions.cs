/*
 * Registers the network module with QuareniaInitializer under NetworkManager's tag, so
 * NetworkManager.Initialize runs with the given arguments only when the initializer invokes the
 * action; the DeviceInfo module's tag is passed with the registration.
 */
using Quarenia.Common.Initializer;
using Quarenia.DeviceInfo;

namespace Quarenia.Network
{
	public static class QuareniaInitializerExtensions
	{
		public static void Network(this QuareniaInitializer quareniaInitializer, INetworkEnvironment environment, INetworkConnectionChecker connectionChecker, ICachingStrategy cachingStrategy)
		{
			quareniaInitializer.RegisterModule(NetworkManager.QuareniaInitializerTag, () => NetworkManager.Initialize(environment, connectionChecker, cachingStrategy), DeviceInfo.DeviceInfo.QuareniaInitializerTag);
		}
	}
}
