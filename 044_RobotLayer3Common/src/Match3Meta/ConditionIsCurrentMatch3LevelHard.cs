/*
 * Reports whether the next match-3 level is hard. The condition re-evaluates on every
 * Match3MetaManager data change and passes only when the next-level preview carries difficulty
 * metadata with Difficulty above 1.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common;
using Lime;
using System;

namespace Robot.Layer3.Common.Match3Meta
{
	public class ConditionIsCurrentMatch3LevelHard : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
				holder => {
					Match3MetaManager.Instance.DataChanged.Subscribe(ref holder.Subscription, null, onChanged);
				},
				(out TimeSpan? leftTime, out int? increment) => {
					increment = null;
					leftTime = null;

					var preview = Match3MetaManager.Instance.GetNextLevelPreview();
					if (preview == null) {
						return false;
					}

					var meta = preview.FindMetaOrDefault<CyvaNex.Common.LevelDifficultyEvent.LevelDifficultyMeta>();
					// A missing preview or missing metadata yields false. A null meta makes the
					// lifted comparison false rather than throwing.
					return meta?.Difficulty > 1;
				},
				holder => {
					holder.Subscription.Unsubscribe();
				}
			).Start();
		}
	}
}
