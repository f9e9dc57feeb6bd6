/*
 * Compares the host monitor's remaining turns with TurnsCount through a configurable
 * ComparisonFunc, which defaults to GreaterOrEquals. It subscribes directly to the
 * IMatch3HostMonitor found through the context seeker rather than to a board monitor context.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Нужен для определения количества оставшихся ходов." +
		"\n" +
		"\nIt is needed to determine the number of moves left.")]
	[TangerineMenuPath("Match3/")]
	public class ConditionMatch3TurnsLeft : AvailabilityConditionBase
	{
		private int turnsCount;
		/// <summary>
		/// A new instance uses GreaterOrEquals until the setter assigns another function.
		/// </summary>
		private ComparisonFunc comparison = ComparisonFunc.GreaterOrEquals;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null)
		{
			var match3HostMonitor = contextSeeker?.FindContext<IMatch3HostMonitor>();

			new DelegatableOptimizedNaiveConditionSubscription(
				out subscription,
				onChanged: onChanged,
				onSubscribe: (conditionSubscription, _) => match3HostMonitor?.Subscribe(conditionSubscription.NotifyChanged),
				onCheck: IsConditionSatisfied,
				onUnsubscribe: (conditionSubscription, _) => match3HostMonitor?.Unsubscribe(conditionSubscription.NotifyChanged)
			).Start();

			bool IsConditionSatisfied(out TimeSpan? time, out int? increment)
			{
				increment = null;
				time = null;

				var turnsLeft = match3HostMonitor?.TurnsLeft;
				// A null value (no host monitor) and zero or negative counts fail here before
				// Comparison is consulted, so no Comparison setting can make the condition pass
				// once turns reach zero.
				return turnsLeft > 0 &&
					   Comparison.Compare(turnsLeft, TurnsCount);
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
