/*
 * States an authorization service reports through its State property.
 */
namespace CyvaNex.Common.Authorization
{
	public enum AuthorizationServiceState
	{
		Initializing,
		Unavailable,
		Unauthorized,
		Authorizing,
		Authorized,
	}
}
