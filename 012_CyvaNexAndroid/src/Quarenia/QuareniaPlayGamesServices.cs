/*
 * Adapts the Android Play Games singleton to the shared IPlayGamesServices interface, with every
 * member forwarding straight to it.
 */
using System;
using CyvaNex.Common.Google.PlayGames;
using Quarenia.GoogleServices;
using AndroidPlayGamesServices = Quarenia.Native.Android.PlayGamesServices.PlayGamesServices;

namespace CyvaNex.Android.Quarenia
{
	public class QuareniaPlayGamesServices : IPlayGamesServices
	{
		/// <summary>
		/// Read on each access instead of cached, so every call reaches whatever
		/// AndroidPlayGamesServices.Instance returns at that moment.
		/// </summary>
		private AndroidPlayGamesServices services => AndroidPlayGamesServices.Instance;

		public QuareniaPlayGamesAccount CurrentAccount => services.UserAccount;

		public event Action Changed
		{
			add => services.Changed += value;
			remove => services.Changed -= value;
		}

		public void DisplayAchievements() => services.DisplayAchievements();

		public void UnlockAchievement(string achievementId) => services.UnlockAchievement(achievementId);

		public void IncrementAchievement(string achievementId, int numSteps) => services.IncrementAchievement(achievementId, numSteps);

		public void SignIn() => services.SignIn();

		public void SignOut() => services.SignOut();
	}
}
