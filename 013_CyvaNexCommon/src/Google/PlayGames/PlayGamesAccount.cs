/*
 * Account type tagged "Play Games" for the shared AuthAccount base; the parameterless constructor
 * is reserved for Yuzu by its Obsolete message.
 */
using CyvaNex.Common.Authorization;

namespace CyvaNex.Common.Google.PlayGames
{
	public class PlayGamesAccount: AuthAccount
	{
		private const string LocalTypeId = "Play Games";

		[System.Obsolete("Yuzu Only")]
		public PlayGamesAccount(): base(LocalTypeId)
		{
		}

		public PlayGamesAccount(string accountId, string userId, string validationData): base(LocalTypeId, accountId, userId, validationData)
		{
		}
	}
}
