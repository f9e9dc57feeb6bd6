/*
 * State provider that exposes AuthorizationManager.SecondaryAuthState as a string and reports
 * changes whenever the manager fires Changed. AvailableStates lists the enum names it can return.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;


namespace CyvaNex.Common.Authorization
{
	[TangerineTooltip("Нужен для проксирования состояния AuthorizationManager.\n\nNeeded for proxying the AuthorizationManager state.")]
	public class AuthorizationManagerSecondaryAuthStateProvider : IStateProvider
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
					// If the manager is missing when this runs, no subscription is made and
					// onChanged is never wired.
					AuthorizationManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				},
				() =>
				{
					// Without a manager the value falls back to "Unavailable".
					AuthorizationManager.StateType currentState = AuthorizationManager.Instance?.SecondaryAuthState ?? AuthorizationManager.StateType.Unavailable;
					return currentState.ToString();
				},
				holder =>
				{
					// Null-conditional because the subscription stays null when the manager was
					// missing at start.
					holder.Subscription?.Unsubscribe();
				}).Start();
		}
	}
}
