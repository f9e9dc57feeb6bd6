/*
 * Grants safe-event scores as a reward item. Fill shows Count in every suggested number acceptor,
 * Apply hands Count to the manager's TryEarnScores, and merging adds the counts of two such items.
 */
using Lime;
using System;
using Yuzu;
using Cyvinix.Core1.Common.EntitiesLists;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.SafeEventSystem
{
	public class SafeEventScoresRewardItem : IRewardItem, IListEntity
	{
		string IListEntity.EntityId => null;


		string IRewardItem.GetModeMarkerId () => "SafeEventScoresReward";

		void IRewardItem.Fill ( Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors )
		{
			if ( suggestedNumberAcceptors != null )
			{
				foreach ( INumberAcceptor numberAcceptor in suggestedNumberAcceptors )
				{
					numberAcceptor.Number = Count;
				}
			}
		}

		void IRewardItem.Apply ()
		{
			// When no manager instance exists, the call is skipped and the scores are not earned.
			SafeEventManager.Instance?.TryEarnScores ( Count );
		}

		IRewardItem IRewardItem.BuildForApplying () => this;

		bool IRewardItem.TryMergeWith ( IRewardItem another )
		{
			if ( another is SafeEventScoresRewardItem src )
			{
				// Adds the other item's Count into this one, so 100 merged with 50 leaves 150. Any
				// other reward type is refused.
				Count += src.Count;

				return true;
			}

			return false;
		}

		IListEntity.AfterType IListEntity.IsAfterOf ( IListEntity anotherEntity, bool updatePreferred ) => default;

		
		IRewardItem IRewardItem.CloneForMerge () => Cloner.Clone( this );

		private int count;
		[YuzuMember]
		public int Count
		{
			get => count;
			[Obsolete ( "Yuzu Only")]
			set => count = value;
		}
	}
}
