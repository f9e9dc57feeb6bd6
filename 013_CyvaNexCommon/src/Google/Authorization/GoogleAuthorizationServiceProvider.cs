/*
 * Creates the Google authorization service once per process. Initialize enables Google auth in the
 * Quarenia initializer, has the native environment build the service, initializes it and registers
 * it with the authorization manager, if one exists.
 */
using System;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Quarenia;
using CyvaNex.Common.Native;

namespace CyvaNex.Common.Google.Authorization
{
	public class GoogleAuthorizationServiceProvider : IAuthorizationServiceProvider
	{
		private static IGoogleAuthorizationService instance;

		IAuthorizationService IAuthorizationServiceProvider.GetAuthorization()
		{
			return instance;
		}

		public static void Initialize(IGoogleAuthorizationServiceEnvironment environment, string settingsPath)
		{
			if (instance != null)
			{
				throw new InvalidOperationException($"{nameof(IGoogleAuthorizationService)} already activated");
			}

			QuareniaInitializer.Instance.UseGoogleAuth(settingsPath);
			instance = NativeEnvironment.Instance.BuildGoogleAuthorizationService(environment);
			// A null build leaves instance null, so GetAuthorization returns null and a later
			// Initialize call does not throw.
			if (instance == null)
			{
				return;
			}

			instance.Initialize();
			AuthorizationManager.Instance?.RegisterAuthorizationService(instance, true);
		}
	}
}
