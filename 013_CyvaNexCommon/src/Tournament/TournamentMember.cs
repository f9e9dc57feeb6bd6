/*
 * A participant entry in a tournament list, holding name, score, level, avatar and leaderboard
 * place.
 */
using Cyvinix.Core1.Common.EntitiesLists;

namespace CyvaNex.Common.Tournament
{

	public class TournamentMember : IListEntity
	{
		public string SaveId { get; set; }
#pragma warning disable
		public bool IsPlayer { get; set; }
		public string Name { get; set; }
		public int Score { get; set; }
#pragma warning restore

		/// <summary>
		/// A null SaveId gives an empty id rather than null.
		/// </summary>
		public string EntityId { get { return SaveId ?? ""; } }

		public int Level { get; set; }
		public string AvatarId { get; set; }

		public int LeaderbordPlace { get; set; }

		public IListEntity.AfterType IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
		{
			// Entries never report any ordering relative to each other.
			return IListEntity.AfterType.None;
		}
	}
}
