/*
 * Availability condition that is true once the chosen provider's service exists and has left
 * Initializing and Unavailable, that is, while it is Unauthorized, Authorizing or Authorized. It
 * subscribes to that service's Changed so the check reruns on each state change.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;


namespace CyvaNex.Common.Authorization
{
	[TangerineMenuPath("Authorization/")]
	[TangerineTooltip("[Art]\nНужен для проверки авторизации в игре.\n\nNeeded to check authorization in the game.")]
	public class ConditionAuthorizationTypeAvailability : AvailabilityConditionBase
	{
		private IAuthorizationServiceProvider		authorizationType;


		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
				holder =>
				{
					// Provider and service are resolved when this callback runs; with either null
					// nothing is subscribed and onChanged never fires.
					authorizationType
						?.GetAuthorization()
						?.Changed
						.Subscribe(ref holder.Subscription, null, onChanged);
				},
				OnCheck,
				holder =>
				{
					holder.Subscription?.Unsubscribe();
				},
				null).Start();
		}

		private bool OnCheck(out System.TimeSpan? time, out int? increment)
		{
			// No delay or counter is reported; only the boolean result matters.
			increment = null;

			AuthorizationServiceState? authorizationState = authorizationType?.GetAuthorization()?.State;
			time = null;

			// A null provider or service gives no value and so false; e.g. Authorizing gives true,
			// Initializing gives false.
			return
				authorizationState.HasValue &&
				authorizationState != AuthorizationServiceState.Initializing &&
				authorizationState != AuthorizationServiceState.Unavailable;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public IAuthorizationServiceProvider		AuthorizationType
		{
			get { return authorizationType; }
			[System.Obsolete("Yuzu Only")]
			set { authorizationType = value; }
		}
	}
}
