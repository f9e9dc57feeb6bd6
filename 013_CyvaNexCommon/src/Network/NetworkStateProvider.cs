/*
 * State provider that gives the network state as a string. Subscribe hooks onChanged to
 * NetworkManager.Changed. The value is State formatted with "G", which gives the enum name, or
 * "Undefined" before the manager is activated.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;

namespace CyvaNex.Common.Network
{
	[TangerineTooltip("Предоставляет состяние интернет соединения на устройстве\n\n" + 
		"Provides the state of the Internet connection on the device")]
	public class NetworkStateProvider : IStateProvider
	{
		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(out subscription, holder =>
				{
					NetworkManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				}, () => (NetworkManager.Instance?.State.ToString("G") ?? "Undefined"),
				holder =>
				{
					holder.Subscription?.Unsubscribe();
				}).Start();
		}

		[TangerineInspect]
		[TangerineStaticProperty]
		[TangerineReadOnly]
		public string AvailableStates =>
			Cyvinix.Core1.Common.Extensions.EnumExtensions.EnumToJoinString<NetworkManager.NetworkState>(", ") + ", Undefined";
	}
}
