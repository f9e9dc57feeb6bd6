/*
 * Registers the network module with the initializer and defers building its dependencies until the
 * registered callback runs. Any argument left null falls back to an Android default:
 * NetworkEnvironment, NetworkStatusChecker or SQLiteCacheStrategy.
 */
using Quarenia.Network.Android;
using Quarenia.Common.Initializer;
using Quarenia.DeviceInfo;

namespace Quarenia.Network.Android
{
    public static class QuareniaInitializerExtensions
    {
        /// <summary>
        /// Initializes and registers Network module.
        /// </summary>
        /// <param name="quareniaInitializer">The QuareniaInitializer instance.</param>
        /// <param name="environment">The configured INetworkEnvironment instance.</param>
        /// <param name="connectionChecker">The configured INetworkConnectionChecker instance.</param>
        /// <param name="cachingStrategy">The configured ICachingStrategy instance.</param>

        public static void Network(this QuareniaInitializer quareniaInitializer,
                                   INetworkEnvironment environment = null,
                                   INetworkConnectionChecker connectionChecker = null,
                                   ICachingStrategy cachingStrategy = null)
        {
            // Registration only stores the lambda, so NetworkManager.Initialize runs when the
            // initializer invokes it. Defaults such as NetworkStatusChecker, which needs the
            // native activity, are therefore created at that point rather than here.
            quareniaInitializer.RegisterModule(NetworkManager.QuareniaInitializerTag, () =>
            {
                // Each null argument is replaced on its own. For example, a caller can pass only a
                // custom caching strategy and keep the other two defaults.
                NetworkManager.Initialize(environment ?? new NetworkEnvironment(),
                                          connectionChecker ?? new NetworkStatusChecker(),
                                          cachingStrategy ?? new SQLiteCacheStrategy());
            }, global::Quarenia.DeviceInfo.DeviceInfo.QuareniaInitializerTag);
        }
    }
}
