/*
 * Holds one process-wide Facebook authorization service. Initialize enables Facebook auth in
 * QuareniaInitializer and asks the native environment to build the service. If one is built, it is
 * initialized and registered with the AuthorizationManager when that manager exists.
 * GetAuthorization returns this shared instance, or null before Initialize or when no service was
 * built.
 */
using System;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Quarenia;
using CyvaNex.Common.Native;

namespace CyvaNex.Common.Facebook.Authorization
{
	public class FacebookAuthorizationServiceProvider : IAuthorizationServiceProvider
	{
		private static IFacebookAuthorizationService instance;

		public IAuthorizationService GetAuthorization()
		{
			return instance;
		}

		public static void Initialize(IFacebookAuthorizationServiceEnvironment serviceEnvironment)
		{
			// A second call after a successful build throws, so the shared service is set up only
			// once.
			if (instance != null)
			{
				throw new InvalidOperationException("IFacebookAuthorizationService already activated");
			}

			QuareniaInitializer.Instance.UseFacebookAuth();
			instance = NativeEnvironment.Instance.BuildFacebookAuthorizationService(serviceEnvironment);
			if (instance != null)
			{
				instance.Initialize();
				AuthorizationManager.Instance?.RegisterAuthorizationService(instance, true);
			}
		}
	}
}
