/*
 * Exposes GdprManager.State as a string for the states system, re-evaluated on each Changed
 * notification of the manager.
 */
using System;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.GDPR
{
	[TangerineTooltip("Нужен для проксирования состояния GdprManager.\n\nNeeded for proxying the GdprManager state.")]
	public class GdprManagerStateProvider : IStateProvider
	{
		[TangerineInspect, TangerineReadOnly, TangerineStaticProperty]
		public string AvailableStates => EnumExtensions.EnumToJoinString<GdprManager.ManagerState>(", ") + ", Missing";

		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => GdprManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				() =>
				{
					var result = GdprManager.Instance?.State.ToString();
					// With no activated manager, the null-conditional yields null and the state
					// reports "Missing"; no change subscription exists then.
					return result ?? "Missing";
				},
				holder => holder.Subscription?.Unsubscribe()
				).Start();
		}
	}
}
