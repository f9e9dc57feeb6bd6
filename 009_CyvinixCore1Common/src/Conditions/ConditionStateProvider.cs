/*
 * Passes when the string result of a state provider subscription equals State or is listed in
 * OrStates; the provider is subscribed when the subscription starts and unsubscribed with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Conditions
{
	[TangerineMenuPath("State Provider/")]
	[TangerineTooltip("Нужен для сравнения состояния проксированного через IStateProvider.\n\nIt is needed to compare the state proxied through IStateProvider.")]
	public class ConditionStateProvider : AvailabilityConditionBase
	{
		[YuzuMember]
		[TangerineStaticProperty]
		public IStateProvider StateProvider { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		[TangerineStaticProperty]
		public string State { get; [Obsolete("Yuzu Only")] set; } = "";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Список дополнительных состояний, при которых это условие будет проходить\n\nList of additional conditions under which this condition will pass")]
		public List<string> OrStates { get; [Obsolete("Yuzu Only")] set; } = new List<string>();

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// Shared by the three lambdas below; filled in by the start handler and read by the
			// check and unsubscribe handlers.
			IResultSubscription<string> localSubscription = null;

			new DelegatableNaiveConditionSubscription(out subscription,
				_ =>
				{
					// The provider's changes go straight to onChanged; unlike the other conditions
					// no extra notification is sent after starting.
					StateProvider.Subscribe(out localSubscription, onChanged, contextSeeker);
				},
				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;

					// Before the provider subscription exists the result is null, which matches
					// only a null State or a null entry in OrStates; a null OrStates counts as no
					// match.
					var result = localSubscription?.GetResult();
					return result == State || (OrStates?.Contains(result) ?? false);
				},
				_ =>
				{
					localSubscription?.Unsubscribe();
				},
				null, null, null, null)
					.Start();
		}
	}
}
