/*
 * Hands the subscription to the IStateProvider that contextSeeker.FindContext returns, passing on
 * the same callback and seeker. If there is no seeker or no provider is found, the out
 * subscription is null and onChanged is not called.
 */
namespace Cyvinix.Core1.Common.States
{
	using System;
	using Cyvinix.Core1.Common.Utils;
	using Lime;

	[TangerineTooltip("Нужен для поиска ближайшего IStateProvider и реализует его.\n\nIt is needed to find the nearest IStateProvider and implements it.")]
	public class ContextualStateProvider : IStateProvider
	{
		void IStateProvider.Subscribe(
			out IResultSubscription<string> subscription,
			Action onChanged,
			IContextSeeker contextSeeker)
		{
			IStateProvider stateProvider = contextSeeker?.FindContext<IStateProvider>();
			if (stateProvider == null)
			{
				subscription = null;
				return;
			}

			stateProvider.Subscribe(out subscription, onChanged, contextSeeker);
		}
		
		[TangerineStaticProperty]
		[TangerineInspect]
		[TangerineReadOnly]
		public string AvailableStates => "";
	}
}
