/*
 * Registers a module under SolvelixServer's tag whose callback calls SolvelixServer.Initialize
 * with the given config, also passing NetworkManager's tag in the array.
 */
using Quarenia.Common.Initializer;
using Quarenia.Network;
using Quarenia.Network.RequestActions;

namespace Quarenia.Solvelix.Server
{
	public static class QuareniaInitializerExtensions
	{
		public static void SolvelixServer(this QuareniaInitializer quareniaInitializer, ServerConfig serverConfig)
		{
			quareniaInitializer.RegisterModule(Quarenia.Solvelix.Server.SolvelixServer.QuareniaInitializerTag, () => Quarenia.Solvelix.Server.SolvelixServer.Initialize(serverConfig), new object[] { NetworkManager.QuareniaInitializerTag });
		}
	}
}
