/*
 * Singleton that merges the states of registered authorization services into two summaries, one
 * for primary and one for secondary services. Activate creates the instance; services then
 * register, and each registration and every Changed from a service goes through the fill helper,
 * which runs FillStateInner to recompute both summaries and then fires JustChanged and Changed.
 * The current primary service, and so UserAccount, is set only while some primary service is
 * Authorized.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;


namespace CyvaNex.Common.Authorization
{
	public class AuthorizationManager
	{
		/// <summary>
		/// Pairs a service with the subscription that links its Changed to the fill helper.
		/// </summary>
		private class ServiceHolder
		{
			public readonly IAuthorizationService	Service;
			public ISubscription					Subscription;


			public ServiceHolder(IAuthorizationService service, ISubscription subscription)
			{
				Service			= service;
				Subscription	= subscription;
			}
		}


		public enum StateType
		{
			Unavailable,
			Initializing,
			Unauthorized,
			Authorizing,
			Authorized
		}


		/// <summary>
		/// Runs FillStateInner when a model change is reported, either directly or through a
		/// service subscription.
		/// </summary>
		private readonly	FillStateHelper		fillStateHelper;

		private				IAuthorizationService		currentAuthorizationService;
		private readonly	List<ServiceHolder>			authorizationServices;
		private readonly	List<ServiceHolder>			secondaryAuthorizationServices;
		/// <summary>
		/// Rebuilt on every fill from Authorized secondary services whose account is not null.
		/// </summary>
		private readonly	List<AuthAccount>			secondaryUserAccounts = new List<AuthAccount>();


		public static					AuthorizationManager		Instance { get; private set; }

		/// <summary>
		/// Null unless a primary service was Authorized at the last fill.
		/// </summary>
		public							AuthAccount					UserAccount					=> currentAuthorizationService?.UserAccount;
		public							IReadOnlyList<AuthAccount>	SecondaryUserAccounts		=> secondaryUserAccounts;
		public							StateType					State						{ get; private set; }
		public							StateType					SecondaryAuthState			{ get; private set; }

		public							SubscriptionHelper					JustChanged					{ get; }
		/// <summary>
		/// It happens any time when changed the user account or authorization status of the service (even automatically subscription).
		/// </summary>
		public							SubscriptionHelper					Changed						{ get; }


		private AuthorizationManager()
		{
			authorizationServices			= new List<ServiceHolder>();
			secondaryAuthorizationServices	= new List<ServiceHolder>();
			Changed					= new BasicSubscriptionHelper("AuthorizationManager");
			JustChanged				= new BasicSubscriptionHelper("AuthorizationManager");

			fillStateHelper	= new FillStateHelper(true, true, false, FillStateInner);

		}


		/// <summary>
		/// Only primary services are asked to deauthorize; secondary ones keep their state.
		/// </summary>
		public void Deauthorize()
		{
			foreach (var serviceHolder in authorizationServices)
				serviceHolder.Service.Deauthorize();
		}

		private			void				Initialize()
		{

		}

		/// <summary>
		/// A primary service takes part in State and UserAccount, a secondary one in
		/// SecondaryAuthState and SecondaryUserAccounts. Every change of the service fills again.
		/// </summary>
		public void RegisterAuthorizationService(IAuthorizationService service, bool isPrimary)
		{
			ISubscription subscription = null;
			// Subscribing first means later service changes trigger a refill; the ModelChanged
			// call below picks up the state the service already has.
			service.Changed.Subscribe(ref subscription, null, fillStateHelper.ModelChangedForSubscription);

			(isPrimary ? authorizationServices : secondaryAuthorizationServices).Add(new ServiceHolder(service, subscription));
			fillStateHelper.ModelChanged();
		}

		public bool IsAuthorizationServiceRegistered(IAuthorizationService service)
		{
			return
				authorizationServices.Any(holder => holder.Service == service) ||
				secondaryAuthorizationServices.Any(holder => holder.Service == service);
		}


		/// <summary>
		/// Primary runs before secondary and both notifications fire only after both summaries are
		/// updated, so subscribers never see one summary fresh and the other stale.
		/// </summary>
		private			void				FillStateInner(bool animated)
		{
			HandlePrimaryAuthorization();
			HandleSecondaryAuthorization();

			JustChanged.Notify();
			Changed.Notify();
		}

		private void HandlePrimaryAuthorization()
		{
			IAuthorizationService	initializingService	= null;
			IAuthorizationService	authorizingService	= null;
			IAuthorizationService	authorizedService	= null;
			IAuthorizationService	unauthorizedService	= null;

			// When several services share a state, the last one in registration order fills that
			// slot; a service in Unavailable matches no case and is ignored.
			foreach (ServiceHolder serviceHolder in authorizationServices)
				switch (serviceHolder.Service.State)
				{
					case AuthorizationServiceState.Unauthorized:
						unauthorizedService = serviceHolder.Service;
						break;
					case AuthorizationServiceState.Initializing:
						initializingService = serviceHolder.Service;
						break;
					case AuthorizationServiceState.Authorizing:
						authorizingService	= serviceHolder.Service;
						break;
					case AuthorizationServiceState.Authorized:
						authorizedService	= serviceHolder.Service;
						break;
				}

			currentAuthorizationService	= null;

			// Priority is Initializing, Authorized, Authorizing, Unauthorized, then Unavailable;
			// e.g. one service Authorized and another Initializing gives Initializing with no
			// current service, so UserAccount stays null until initialization ends. No services at
			// all gives Unavailable.
			if (initializingService != null)
				State = StateType.Initializing;
			else if (authorizedService != null)
			{
				currentAuthorizationService	= authorizedService;
				State = StateType.Authorized;
			}
			else if (authorizingService != null)
				State = StateType.Authorizing;
			else if (unauthorizedService != null)
				State = StateType.Unauthorized;
			else
				State = StateType.Unavailable;
		}

		private void HandleSecondaryAuthorization()
		{
			// Cleared first so accounts of services that left Authorized drop out.
			secondaryUserAccounts.Clear();

			IAuthorizationService	initializingService	= null;
			IAuthorizationService	authorizingService	= null;
			IAuthorizationService	authorizedService	= null;
			IAuthorizationService	unauthorizedService	= null;

			foreach (ServiceHolder serviceHolder in secondaryAuthorizationServices)
				switch (serviceHolder.Service.State)
				{
					case AuthorizationServiceState.Unauthorized:
						unauthorizedService = serviceHolder.Service;
						break;
					case AuthorizationServiceState.Initializing:
						initializingService = serviceHolder.Service;
						break;
					case AuthorizationServiceState.Authorizing:
						authorizingService	= serviceHolder.Service;
						break;
					case AuthorizationServiceState.Authorized:
						authorizedService	= serviceHolder.Service;

						if (serviceHolder.Service.UserAccount != null)
							secondaryUserAccounts.Add(serviceHolder.Service.UserAccount);

						break;
				}


			// Same priority as the primary summary, but here every authorized account is listed,
			// not just one.
			if (initializingService != null)
				SecondaryAuthState = StateType.Initializing;
			else if (authorizedService != null)
				SecondaryAuthState = StateType.Authorized;
			else if (authorizingService != null)
				SecondaryAuthState = StateType.Authorizing;
			else if (unauthorizedService != null)
				SecondaryAuthState = StateType.Unauthorized;
			else
				SecondaryAuthState = StateType.Unavailable;
		}

		/// <summary>
		/// A second call throws; Instance has a private setter and is assigned only here, so
		/// Activate must run before services that register only when Instance exists.
		/// </summary>
		public static void Activate()
		{
			if (Instance != null)
				throw new System.InvalidOperationException($"AuthorizationManager already activated");

			Instance	= new AuthorizationManager();
			Instance.Initialize();
		}
	}
}
