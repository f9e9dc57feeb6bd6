/*
 * Singleton wrapper over the Quarenia.Network manager that maps its status into NetworkState and
 * signals changes through Changed. Activate creates the one instance and calls Initialize.
 * OnModelChanged passes library model changes to fillStateHelper, and FillStateInner recomputes
 * State and notifies. The external IP and country come from an optional external environment.
 * IpV6Value comes from the response of an IPv6 request.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Quarenia.Network;
using Lime;
using Yuzu;

namespace CyvaNex.Common.Network
{
	public partial class NetworkManager
	{
		public enum NetworkState
		{
			/// <summary>
			/// Undefined is 0, the default value, and also covers any library status that is not
			/// mapped.
			/// </summary>
			Undefined = 0,
			Available,
			Unavailable
		}

		public interface IEnvironment
		{
			string IpV6ServerAddress { get; }
			TimeSpan IpV6UpdateIntervalSeconds { get; }
			IResponseHandler<IpV6RequestResult> IpV6ResponseHandler { get; }
		}

		public interface IExternalEnvironment
		{
			SubscriptionHelper Changed { get; }
			string IpAddress { get; }
			string CountryCode { get; }
		}

		public class IpV6RequestResult
		{
			[YuzuMember("ip")]
			public string Ip { get; set; }
		}
		
		private class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool DebugInfoEnabled;

			public void OnChanged()
			{
			}

			public IAsyncStorage2Member Clone()
			{
				// MemberwiseClone gives a shallow copy, which is complete here because the only
				// field is a bool.
				return (LocalStorage)this.MemberwiseClone();
			}
		}

		public readonly SubscriptionHelper Changed;

		private readonly IEnvironment environment;
		private readonly IExternalEnvironment externalEnvironment;
		private ISubscription externalEnvironmentSubscription;

		private readonly FillStateHelper fillStateHelper;
		private NetworkRequest<IpV6RequestResult> ipV6Request;

		public static NetworkManager Instance { get; private set; } = null;
		public global::Quarenia.Network.NetworkManager DirectManager { get { return global::Quarenia.Network.NetworkManager.Instance; } }

		public NetworkState State { get; private set; } = NetworkState.Undefined;
		/// <summary>
		/// This gives "undefined" when there is no external environment or it has no value.
		/// </summary>
		public string ExternalIpAddress => externalEnvironment?.IpAddress ?? "undefined";
		public string ExternalCountryCode => externalEnvironment?.CountryCode ?? "undefined";
		/// <summary>
		/// This stays null until the request exists and has a response.
		/// </summary>
		public string IpV6Value => ipV6Request?.Response?.Ip;

		private NetworkManager(NetworkManager.IEnvironment environment, IExternalEnvironment externalEnvironment)
		{
			this.environment = environment;
			this.externalEnvironment = externalEnvironment;
			this.Changed = new BasicSubscriptionHelper("NetworkManager");
			this.fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
		}

		private void FillStateInner(bool animated)
		{
			State = CalculateNetworkState();

			// Unlike the maintenance manager, this notifies on every fill, even when State has not
			// changed.
			Changed.Notify();
		}

		private NetworkState CalculateNetworkState()
		{
			// Any status other than Available or Unavailable becomes Undefined.
			switch (DirectManager.Status)
			{
				case NetworkStatus.Available:
					return NetworkState.Available;
				case NetworkStatus.Unavailable:
					return NetworkState.Unavailable;
				default:
					return NetworkState.Undefined;
			}
		}

		public static void Activate(NetworkManager.IEnvironment environment, IExternalEnvironment externalEnvironment)
		{
			if (NetworkManager.Instance != null)
			{
				throw new InvalidOperationException("NetworkManager already activated");
			}

			NetworkManager.Instance = new NetworkManager(environment, externalEnvironment);
			NetworkManager.Instance.Initialize();
		}

		private void OnModelChanged(global::Quarenia.Network.NetworkManager manager)
		{
			fillStateHelper.ModelChangedForSubscription();
		}

		/// <summary>
		/// An IPv6 result change only notifies and does not recompute State.
		/// </summary>
		private void OnIpV6ChangedChanged(NetworkRequest<IpV6RequestResult> a)
		{
			Changed.Notify();
		}
	}
}
