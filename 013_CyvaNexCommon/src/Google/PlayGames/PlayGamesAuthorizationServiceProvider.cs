/*
 * Returns PlayGamesServicesManager's authorization service, which is null until that manager's
 * Initialize has built it.
 */
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.PlayGames
{
	public class PlayGamesAuthorizationServiceProvider: IAuthorizationServiceProvider
	{
		IAuthorizationService IAuthorizationServiceProvider.GetAuthorization()
		{
			return PlayGamesServicesManager.AuthorizationService;
		}
	}
}
