/*
 * Availability condition that tests the global count of bonuses used in the level against an
 * integer range. The range is built in the constructor and updated in place on deserialization.
 * Subscribing snapshots the count and attaches the callback to the global finish notification.
 * Each check reports the count's growth since the previous check as the increment, while the range
 * decides the result.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Conditions;

[TangerineMenuPath("Match3/")]
public class ConditionMatch3AllBonusUsed : AvailabilityConditionBase
{
	private int storedCount;
	private readonly IntValueRangeHelper valueNumberRangeHelper;

	public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
	{
		new DelegatableNaiveConditionSubscription(out subscription,
			onSubscribe: subscription1 =>
			{
				// The snapshot is taken at subscribe time, so the first increment counts only
				// bonuses used after subscribing.
				storedCount = Match3GlobalEnvironment.Instance.GetAllBonusUsedInLevelCount();
				Match3GlobalEnvironment.Instance.FinishSubscribed(onChanged);
			},
			onCheck: delegate(out TimeSpan? time, out int? increment)
			{
				var count = Match3GlobalEnvironment.Instance.GetAllBonusUsedInLevelCount();
				increment = default;
				time = null;
				if (storedCount != count)
				{
					// The increment is clamped at zero. With a stored value of 3 and a current
					// value of 5 it is 2. A drop to 1 gives 0 but still moves the snapshot to 1.
					increment = Math.Max(count - storedCount, 0);
					storedCount = count;
				}

				return valueNumberRangeHelper.Check(count);
			},
			onUnsubscribe: subscription1 => { Match3GlobalEnvironment.Instance.FinishUnsubscribe(onChanged); }).Start();
	}

	public ConditionMatch3AllBonusUsed()
	{
		valueNumberRangeHelper = new IntValueRangeHelper(0, IntValueRangeHelper.EntryType.Infinity, 0, IntValueRangeHelper.EntryType.Infinity);
	}

	[YuzuMember]
	public IntValueRangeHelper CountRange { get => valueNumberRangeHelper; [Obsolete("Yuzu only")] set => valueNumberRangeHelper.SyncSetWith(value); }
}
