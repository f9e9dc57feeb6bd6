/*
 * State provider that exposes the primary AuthorizationManager.State as a string, rechecked on
 * each manager Changed. It mirrors the secondary provider except for which property it reads.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;


namespace CyvaNex.Common.Authorization
{
	[TangerineTooltip("Нужен для проксирования состояния AuthorizationManager.\n\nNeeded for proxying the AuthorizationManager state.")]
	public class AuthorizationManagerStateProvider : IStateProvider
	{
		[TangerineInspect]
		[TangerineStaticProperty]
		[TangerineReadOnly]
		public string AvailableStates => EnumExtensions.EnumToJoinString<AuthorizationManager.StateType>(", ");


		public void Subscribe(out IResultSubscription<string> subscription, System.Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(out subscription,
				holder =>
				{
					// Resolved when this callback runs; a manager activated afterwards is not
					// watched by this subscription.
					AuthorizationManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				},
				() =>
				{
					// A missing manager reads as "Unavailable", the same text as a manager with no
					// usable primary service.
					AuthorizationManager.StateType currentState = AuthorizationManager.Instance?.State ?? AuthorizationManager.StateType.Unavailable;
					return currentState.ToString();
				},
				holder =>
				{
					// The subscription may be null if the manager was absent at start.
					holder.Subscription?.Unsubscribe();
				}).Start();
		}
	}
}
