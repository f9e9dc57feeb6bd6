/*
 * Compares the number of turns the board monitor reports as elapsed with TurnsCount through a
 * configurable ComparisonFunc, which is GreaterOrEquals by default. Subscribe ties the
 * subscription's NotifyChanged to the board monitor on subscribe and unsubscribe, and the local
 * check does the comparison.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Нужен для определения количества сделанных ходов." +
		"\n" +
		"\nIt is needed to determine the number of moves made.")]
	[TangerineMenuPath("Match3/")]
	public class ConditionMatch3TurnsMade : AvailabilityConditionBase
	{
		private int turnsCount;
		/// <summary>
		/// A new instance compares with GreaterOrEquals until the setter assigns another function.
		/// </summary>
		private ComparisonFunc comparison = ComparisonFunc.GreaterOrEquals;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null)
		{
			var match3BoardMonitorContext = contextSeeker?.FindContext<IMatch3BoardMonitorContext>();

			new DelegatableOptimizedNaiveConditionSubscription(
				out subscription,
				onChanged: onChanged,
				onSubscribe: (conditionSubscription, _) => match3BoardMonitorContext?.BoardMonitor.Subscribe(conditionSubscription.NotifyChanged),
				onCheck: IsConditionSatisfied,
				onUnsubscribe: (conditionSubscription, _) => match3BoardMonitorContext?.BoardMonitor.Unsubscribe(conditionSubscription.NotifyChanged)
			).Start();

			bool IsConditionSatisfied(out TimeSpan? time, out int? increment)
			{
				increment = null;
				time = null;
				// No guard comes before the comparison: zero elapsed turns reach Comparison as
				// they are, and without a context a null value is passed to it.
				return Comparison.Compare(match3BoardMonitorContext?.BoardMonitor.TurnsElapsed, TurnsCount);
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public ComparisonFunc Comparison
		{
			get => comparison;
			[Obsolete("Yuzu Only")]
			set => comparison = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public int TurnsCount
		{
			get => turnsCount;
			[Obsolete("Yuzu Only")]
			set => turnsCount = value;
		}
	}
}
