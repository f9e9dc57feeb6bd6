/*
 * Supplies the support system with the player's save id, name and level, the fixed game identity
 * and English-only language data, and tells it when the player profile changes.
 */
using System.Collections.Generic;
using Cyvinix.Solvelix.Common.Authorization;
using Cyvinix.Solvelix.Common.Support;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;

namespace Robot.Layer4.Common
{
	public class SupportManagerEnvironment : SolvelixTelmeRiaEnvironment
	{
		/// <summary>
		/// Without a save id, the literal "Missing" is sent instead of null.
		/// </summary>
		public override string SaveId => SolvelixAuthorization.Instance.SaveId ?? "Missing";
		public override string UserName => PlayerProfile.Instance.PlayerName;
		public override string UserEmail => "";
		/// <summary>
		/// Next level's number, else the latest passed level's, else 1; e.g. no next level and
		/// latest passed level 7 gives 7.
		/// </summary>
		public override int UserLevel => Match3MetaManager.Instance.GetNextLevelPreview()?.LevelNumber ?? Match3MetaManager.Instance.GetLatestPassedLevelPreview()?.LevelNumber ?? 1;
		public override string GameName => "Family Hero";
		public override string GameTag => "family_hero";
		public override string FixSavesPattern => "https://fixsaves.example/modelx/gdpr/?gdpr_json={0}";

		public override IEnumerable<string> GameIsoLanguages
		{
			get
			{
				yield return "en";
			}
		}

		public override string GameIsoLanguage => "en";

		public SupportManagerEnvironment()
		{
			// Any profile change raises the user-data notification, since the user name is read
			// from the profile.
			PlayerProfile.Instance.Subscribe(() => UserAbstractChanged.Notify());
		}

		protected override IEnumerable<int> EnumerateLoggedEarnedSoftCurrency(int limit)
		{
			// No currency history is logged, so both lists are empty whatever the limit.
			yield break;
		}

		protected override IEnumerable<int> EnumerateLoggedSpentSoftCurrency(int limit)
		{
			yield break;
		}
	}
}
