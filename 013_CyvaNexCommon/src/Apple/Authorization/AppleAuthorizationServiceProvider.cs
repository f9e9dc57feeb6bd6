/*
 * Holds one static Apple authorization service shared by every provider instance. Initialize must
 * run once before GetAuthorization returns anything; it builds the service from the native
 * environment, initializes it and registers it as primary only if AuthorizationManager was already
 * activated.
 */
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Native;


namespace CyvaNex.Common.Apple.Authorization
{
	public class AppleAuthorizationServiceProvider : IAuthorizationServiceProvider
	{
		private static				IAppleAuthorizationService instance;


		public IAuthorizationService GetAuthorization()
		{
			return instance;
		}

		public static void Initialize(IAuthorizationServiceEnvironment serviceEnvironment)
		{
			if (instance != null)
				throw new System.InvalidOperationException("IAppleAuthorizationService already activated");

			instance	= NativeEnvironment.Instance.BuildAppleAuthorizationService(serviceEnvironment);

			if (instance != null)
			{
				instance.Initialize();
				AuthorizationManager.Instance?.RegisterAuthorizationService(instance, true);
			}
		}
	}
}
