/*
 * Passes when the IMatch3HostMonitor in context reports that one Hammer use is enough to win.
 * Subscribing registers the subscription's NotifyChanged with the monitor, and unsubscribing
 * removes it. Each check asks the monitor directly.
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
	[TangerineTooltip("Срабатывает когда достаточно одного применения Hammer для выигрыша Match3 уровня.\n\n" +
		"The condition is passed when one Hammer usage is enough to win Match3 level.")]
	public class ConditionMatch3IsOneHammerToWin : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// Looked up once; a null result keeps every later call a no-op.
			IMatch3HostMonitor match3HostMonitor = contextSeeker?.FindContext<IMatch3HostMonitor>();

			new DelegatableOptimizedNaiveConditionSubscription(
				out subscription,
				onChanged,
				onSubscribe: (conditionSubscription, handler) => match3HostMonitor?.Subscribe(conditionSubscription.NotifyChanged),
				onCheck: delegate (out TimeSpan? timeLeft, out int? incrementLeft)
				{
					timeLeft = null;
					incrementLeft = null;
					// Without a monitor the null result is not true, so the condition fails.
					return match3HostMonitor?.IsOneHammerUsageToWin() == true;
				},
				onUnsubscribe: (conditionSubscription, handler) => match3HostMonitor?.Unsubscribe(conditionSubscription.NotifyChanged))
				.Start();
		}
	}
}
