using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	/// <summary>
	/// Read CurrentMeta again whenever MetaChanged fires.
	/// </summary>
	public interface ILevelDifficultyMetaProvider
	{
		/// <summary>
		/// Состояние сложности уровня.
		/// </summary>
		LevelDifficultyMeta CurrentMeta { get; }

		/// <summary>
		/// Событие на изменение сложности.
		/// </summary>
		SubscriptionHelper MetaChanged { get; }
	}
}
