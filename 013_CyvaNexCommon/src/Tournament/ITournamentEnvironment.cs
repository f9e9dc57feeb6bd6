namespace CyvaNex.Common.Tournament
{
	/// <summary>
	/// Supplies player profile data, the reward layer and a level start hook to tournaments.
	/// </summary>
	public interface ITournamentEnvironment
	{
		/// <summary>
		/// Путь до EventDescriptionFullPath в ресурсах игры.
		/// </summary>
		string GetTournamentEventDescriptionPath ();

		string GetPlayerName ();
		int GetPlayerLevel ();
		string GetPlayerLang ();
		string GetAvatarId ();
		int GetRewardFragmentLayer ();
		void TryStartNextLevel ();
		string GetRandomName ();
	}
}
