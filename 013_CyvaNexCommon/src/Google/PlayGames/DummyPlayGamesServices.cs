/*
 * Inert IPlayGamesServices: it never has an account, every method is empty and Changed is never
 * raised, so callers never see a signed-in player.
 */
using System;
using Quarenia.GoogleServices;

namespace CyvaNex.Common.Google.PlayGames
{
	public class DummyPlayGamesServices: IPlayGamesServices
	{
		public QuareniaPlayGamesAccount CurrentAccount => null;
		public event Action Changed;

		public void DisplayAchievements()
		{
		}

		public void IncrementAchievement(string achievementId, int numSteps)
		{
		}

		public void Initialize()
		{
		}

		public void Reconnect()
		{
		}

		public void SignIn()
		{
		}

		public void SignOut()
		{
		}

		public void UnlockAchievement(string achievementId)
		{
		}
	}
}
