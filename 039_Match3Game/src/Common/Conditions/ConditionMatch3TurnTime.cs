/*
 * Passes once the board monitor's TurnTimeElapsedSec reaches TimeSeconds. Subscribe links the
 * subscription's NotifyChanged to the board monitor for the subscription's lifetime and supplies
 * the local check.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Нужен для определения количества времени прошедшего со времени последнего действия на доске." +
		"\n" +
		"\nIt is used to determine the amount of time that has passed since the last action on the board.")]
	[TangerineMenuPath("Match3/")]
	public class ConditionMatch3TurnTime : AvailabilityConditionBase
	{
		/// <summary>
		/// Threshold in seconds, compared inclusively.
		/// </summary>
		private double timeSeconds;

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

				// Nullable, so a missing context yields null instead of throwing.
				double? turnTime = match3BoardMonitorContext?.BoardMonitor.TurnTimeElapsedSec;

				// A null compared with >= is false, so the condition fails without a context. With
				// TimeSeconds 2.5, an elapsed 2.5 passes and 2.4 fails.
				return turnTime >= TimeSeconds;
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public double TimeSeconds
		{
			get => timeSeconds;
			[Obsolete("Yuzu Only")]
			set => timeSeconds = value;
		}
	}
}
