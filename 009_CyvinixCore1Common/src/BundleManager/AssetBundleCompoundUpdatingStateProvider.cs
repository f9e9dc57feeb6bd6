/*
 * Exposes the bundle manager's compound updating state to the state system as a string,
 * re-notifying on any bundle change and reporting "Undefined" when no manager is available.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineTooltip(
		"Нужен для проксирования состояния AssetBundleManager.\n\n" +
		"Needed for proxying the AssetBundleManager state.")]
	public class AssetBundleCompoundUpdatingStateProvider : IStateProvider
	{
		public void Subscribe(out IResultSubscription<string> subscription, System.Action onChanged, IContextSeeker contextSeeker)
		{
			// The subscription object pulls the state through the getter delegate and calls
			// onChanged on every BundleChanged event; the last delegate releases the stored
			// subscription when the result subscription ends.
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => AssetBundleManager.Instance?
					.BundleChanged.Subscribe(ref holder.Subscription, null, _ =>
					{
						onChanged();
					}),
				() => AssetBundleManager.Instance?.GetCompoundUpdatingState().ToString() ?? "Undefined",
				holder => holder.Subscription?.Unsubscribe()
			).Start();
		}

		/// <summary>
		/// Lists, for the editor, every string the getter can return: each enum member name plus
		/// "Undefined".
		/// </summary>
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => $"{EnumExtensions.EnumToJoinString<AssetBundleManager.BundleCompoundUpdatingState>(", ")}, Undefined";
	}
}
