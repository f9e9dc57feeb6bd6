/*
 * Holds the single server instance, its config and the AuthManager built from that config.
 */
using System;
using Quarenia.Network;

namespace Quarenia.Solvelix.Server
{
	public class SolvelixServer
	{

		/// <summary>
		/// The type itself serves as the initializer tag.
		/// </summary>
		public static object QuareniaInitializerTag
		{
			get
			{
				return typeof(SolvelixServer);
			}
		}

		public readonly ServerConfig Config;
		public readonly AuthManager AuthManager;

		protected SolvelixServer(ServerConfig config)
		{
			Config = config;
			AuthManager = new AuthManager(config.AuthConfigs, config.AuthHeaderName, config.GameTokenHeaderName, config.AuthIndexLength);
		}

		public static SolvelixServer Instance { get; private set; }

		/// <summary>
		/// A second call throws; Instance stays null until the first call.
		/// </summary>
		public static void Initialize(ServerConfig config)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("SolvelixServer already initialized");
			}
			Instance = new SolvelixServer(config);
		}
	}
}
