/*
 * Supplies the tournament system with player data, a description path, a reward layer, a way to
 * start the next tournament level, and random bot names. The settings provider is passed in and
 * read again on each name request.
 */
using System;
using Cyvinix.Core1.Common.SettingsProvider;
using CyvaNex.Common.Tournament;
using Lime;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;

namespace Robot.Layer4.Common
{
	public class TournamentEventEnvironment : ITournamentEnvironment
	{
		/// <summary>
		/// Keys for the settings lists that hold bot first and last names.
		/// </summary>
		public enum Settings
		{
			BotFirstNames,
			BotLastNames,
		}
		
		private readonly SettingsProvider<Settings> settingsProvider;

		public TournamentEventEnvironment(SettingsProvider<Settings> settingsProvider)
		{
			this.settingsProvider = settingsProvider;
		}

		string ITournamentEnvironment.GetAvatarId() => null;
		/// <summary>
		/// Falls back to "en" when the application has no current language.
		/// </summary>
		string ITournamentEnvironment.GetPlayerLang() => Application.CurrentLanguage ?? "en";
		/// <summary>
		/// If no level manager instance exists, level 1 is reported.
		/// </summary>
		public int GetPlayerLevel() => TournamentEventLevelManager.Instance?.NextPlayerLevel ?? 1;
		string ITournamentEnvironment.GetPlayerName() => PlayerProfile.Instance.PlayerName;

		string ITournamentEnvironment.GetTournamentEventDescriptionPath() => "Group_EventEOCTournament/Master/TournamentEventDescription";

		void ITournamentEnvironment.TryStartNextLevel()
		{
			var manager = Match3MetaManager.Instance;
			// The level id is built from the tournament city's id and the next level number.
			var levelId = manager.BuildLevelId(TournamentEventLevelManager.Instance.City.Id, TournamentEventLevelManager.Instance.GetNextLevelNumber());
			// Not queued again while the same level is already waiting.
			manager.TryStartLevel(levelId, Match3Manager.DuplicationType.CompareAll);
		}

		int ITournamentEnvironment.GetRewardFragmentLayer() => 50;

		string ITournamentEnvironment.GetRandomName()
		{
			var rnd = new Random();
			var firstNameList = settingsProvider.GetValue<string[]>(Settings.BotFirstNames);
			var lastNameList = settingsProvider.GetValue<string[]>(Settings.BotLastNames);

			// First and last names are picked independently and joined with a space; lists of 3
			// and 4 names give 12 possible results, and Next(n) keeps each index in range.
			return firstNameList[rnd.Next(firstNameList.Length)] + " " + lastNameList[rnd.Next(lastNameList.Length)];
		}
	}
}
