/*
 * Passes when the board monitor's current phase equals the configured PhaseNumber. On subscribe it
 * registers the subscription's NotifyChanged with the BoardMonitor so the monitor can start
 * re-checks. Unsubscribe removes that same callback, and each check reads BoardPhase directly.
 */
namespace Match3.Game.Common.Conditions
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Common;
	using Yuzu;

	[TangerineMenuPath("Match3/")]
	[TangerineTooltip("Нужен для определения, какая сейчас фаза в match3.\n\n" +
		"It is used to determine what phase is in match3.")]
	public class ConditionMatch3CurrentPhase : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			IMatch3BoardMonitorContext match3BoardMonitorContext = contextSeeker?.FindContext<IMatch3BoardMonitorContext>();

			new DelegatableOptimizedNaiveConditionSubscription(
				out subscription,
				onChanged,
				onSubscribe: (conditionSubscription, handler) => match3BoardMonitorContext?.BoardMonitor?.Subscribe(conditionSubscription.NotifyChanged),
				onCheck: delegate (out TimeSpan? time, out int? increment)
				{
					increment = null;
					time = null;
					// PhaseNumber 0 always passes. For any other number, a missing context or
					// monitor gives null, which never equals it, so for example PhaseNumber 2 with
					// no monitor fails.
					return PhaseNumber == 0 ? true : match3BoardMonitorContext?.BoardMonitor?.BoardPhase == PhaseNumber;
				},
				onUnsubscribe: (conditionSubscription, handler) => match3BoardMonitorContext?.BoardMonitor?.Unsubscribe(conditionSubscription.NotifyChanged))
				.Start();
		}

		/// <summary>
		/// Phase to match, set through Yuzu; the default of 0 matches any phase.
		/// </summary>
		private int phaseNumber;

		[YuzuMember]
		[TangerineStaticPropertyAttribute]
		public int PhaseNumber
		{
			get => phaseNumber;
			[Obsolete("Yuzu Only")]
			set => phaseNumber = value;
		}
	}
}
