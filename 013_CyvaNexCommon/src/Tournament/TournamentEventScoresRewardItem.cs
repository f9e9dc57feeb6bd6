/*
 * Reward item worth Count tournament event score points. When shown, it writes Count into each
 * suggested number acceptor. When applied, it passes Count to the tournament manager. It can
 * absorb another item of the same type by adding up their counts.
 */
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using System.Collections.Generic;
using Yuzu;

namespace CyvaNex.Common.Tournament
{
	public class TournamentEventScoresRewardItem : IRewardItem, IListEntity
	{
		string IListEntity.EntityId => null;

		string IRewardItem.GetModeMarkerId()
		{
			return "TournamentEventScoresReward";
		}

		void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
		{
			if (suggestedNumberAcceptors != null) {
				foreach (var acceptor in suggestedNumberAcceptors) {
					acceptor.Number = Count;
				}
			}
		}

		void IRewardItem.Apply()
		{
			// Nothing happens if no TournamentManager instance exists, and the result of
			// TryEarnScore is ignored.
			TournamentManager.Instance?.TryEarnScore(Count);
		}

		IRewardItem IRewardItem.BuildForApplying()
		{
			// Applying uses this same instance, so any counts merged in beforehand are included.
			return this;
		}

		bool IRewardItem.TryMergeWith(IRewardItem another)
		{
			if (another is TournamentEventScoresRewardItem item) {
				// For example, merging an item of 3 into one of 5 leaves this item at 8.
				Count += item.Count;
				return true;
			}
			return false;
		}

		IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
		{
			return IListEntity.AfterType.None;
		}

		IRewardItem IRewardItem.CloneForMerge()
		{
			return Cloner.Clone(this);
		}

		[YuzuMember]
		public int Count { get; [System.Obsolete("Yuzu Only")] set; }
	}
}
