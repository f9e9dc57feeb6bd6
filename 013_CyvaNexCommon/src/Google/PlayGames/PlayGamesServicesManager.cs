/*
 * Builds the Play Games services once per process. Initialize enables them in the Quarenia
 * initializer, gets an implementation from the native environment, wraps it in a
 * QuareniaPlayGamesAuthorizationService and registers that with the authorization manager, if
 * present, passing false.
 */
using System;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Quarenia;
using CyvaNex.Common.Native;

namespace CyvaNex.Common.Google.PlayGames
{
	public class PlayGamesServicesManager
	{
		public static IPlayGamesServices Services;
		public static IPlayGamesAuthorizationService AuthorizationService;

		public static void Initialize(string settingsPath)
		{
			if (Services != null)
			{
				throw new InvalidOperationException($"{nameof(IPlayGamesServices)} already activated");
			}

			QuareniaInitializer.Instance.UsePlayGamesServices(settingsPath);
			Services = NativeEnvironment.Instance.BuildPlayGamesServices();
			if (Services == null)
			{
				return;
			}

			AuthorizationService = new QuareniaPlayGamesAuthorizationService(Services);
			AuthorizationManager.Instance?.RegisterAuthorizationService(AuthorizationService, false);
		}
	}
}
