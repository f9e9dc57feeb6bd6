using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.PlayGames
{
	/// <summary>
	/// Play Games sign-in uses the shared contract as it is.
	/// </summary>
	public interface IPlayGamesAuthorizationService : IAuthorizationService
	{
	}
}
