/*
 * Passes while the match-3 board is in the state chosen in BoardState. Subscribe registers the
 * subscription's NotifyChanged with the board monitor on subscribe and removes it on unsubscribe.
 * In this way monitor notifications reach the subscription, which uses the local check as its
 * test.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Условие проходит, когда матч 3 доска находится в требуемом состоянии" + "\nThe condition passes when the match 3 board is in the required state")]
	public class ConditionMatch3State : AvailabilityConditionBase
	{
		private Match3HostController.State boardState;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null)
		{
			var match3BoardMonitorContext = contextSeeker?.FindContext<IMatch3BoardMonitorContext>();

			new DelegatableOptimizedNaiveConditionSubscription(
				out subscription,
				onChanged: onChanged,
				onSubscribe: (conditionSubscription, _) => match3BoardMonitorContext?.BoardMonitor?.Subscribe(conditionSubscription.NotifyChanged),
				onCheck: IsConditionSatisfied,
				onUnsubscribe: (conditionSubscription, _) => match3BoardMonitorContext?.BoardMonitor?.Unsubscribe(conditionSubscription.NotifyChanged)
			).Start();

			bool IsConditionSatisfied(out TimeSpan? time, out int? increment)
			{
				increment = null;
				time = null;
				// When the context or the monitor is missing, the chain yields null, and that null
				// is what gets compared with BoardState.
				return match3BoardMonitorContext?.BoardMonitor?.BoardState == BoardState;
			}
		}

		/// <summary>
		/// В этом состоянии должна находиться доска
		///
		/// The board should be in this state
		/// </summary>
		[TangerineTooltip("В этом состоянии должна находиться доска" + "\nThe board should be in this state")]
		[TangerineStaticProperty]
		[YuzuMember]
		public Match3HostController.State BoardState
		{
			get => boardState;
			[Obsolete("Yuzu Only")]
			set => boardState = value;
		}
	}
}
