/*
 * Passes when the win-streak event level lies inside a configured integer range. The level is read
 * from the manager item on each check, with or without the common view transition depending on
 * IsForView. The range and the flag are serialized through Yuzu. The subscription follows the
 * manager's Changed event, subscribing on start and unsubscribing the same holder on stop.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineMenuPath("Win Streak Event/")]
	[TangerineTooltip("Условие проходит, когда уровень евента находится в заданном интервале\n"
		+ "The condition is passed when the event level is in the specified interval")]
	public class ConditionWinStreakEventLevel : AvailabilityConditionBase
	{
		/// <summary>
		/// Defaults to true, so a condition created without this member in its data checks the
		/// level with the view transition applied.
		/// </summary>
		bool isForView = true;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Интервал, в который должен попасть текущий уровень события, чтобы условие стало проходить\nThe interval at which the current level of the event must fall for the condition to pass")]
		public IntValueRangeHelper LevelRange
		{
			get { return valueRangeHelper; }
			[Obsolete("Yuzu only")]
			set { valueRangeHelper.SyncSetWith(value); }
		}

		[YuzuMember]
		[TangerineTooltip("Будет применяться common transition к текущему значению уровня\nA common transition will be applied to the current level value")]
		public bool IsForView
		{
			get { return isForView; }
			[Obsolete("Yuzu only")]
			set { isForView = value; }
		}

		readonly IntValueRangeHelper valueRangeHelper;

		public ConditionWinStreakEventLevel()
		{
			valueRangeHelper = new IntValueRangeHelper();
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, holder =>
				{
					WinStreakEventManager.Instance.Changed.Subscribe(
						ref holder.Subscription, null, onChanged);
				},

				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					// GetItem(IsForView) picks which level is compared, the view-transitioned one
					// or the raw one. Only the range check decides the result, and no time is
					// reported.
					return valueRangeHelper.Check(WinStreakEventManager.Instance.GetItem(IsForView).Level);
				}, holder => { holder.Subscription.Unsubscribe(); }).Start();
		}
	}
}
