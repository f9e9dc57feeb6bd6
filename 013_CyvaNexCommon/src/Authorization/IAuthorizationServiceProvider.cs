/*
 * Hands out an authorization service through a single GetAuthorization call.
 */
namespace CyvaNex.Common.Authorization
{
	public interface IAuthorizationServiceProvider
	{
		IAuthorizationService GetAuthorization ();
	}
}
