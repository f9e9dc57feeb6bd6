/*
 * Play Games contract: sign in and out, unlock, step-increment and display achievements, with a
 * Changed event and the current account.
 */
using Quarenia.GoogleServices;
using System;

namespace CyvaNex.Common.Google.PlayGames
{
	public interface IPlayGamesServices
	{
		event Action Changed;
		QuareniaPlayGamesAccount CurrentAccount { get; }

		void SignIn ();
		void SignOut ();
		void UnlockAchievement (string achievementId);
		void IncrementAchievement (string achievementId, int numSteps);
		void DisplayAchievements ();
	}
}
