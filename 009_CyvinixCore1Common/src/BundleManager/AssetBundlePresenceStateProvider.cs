/*
 * Exposes one bundle's presence state to the state system as a string, chosen by the serialized
 * BundleName. The value is re-read on bundle changes and reads "Undefined" when there is no
 * manager or no item for that name.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	[TangerineTooltip(
		"Нужен для проксирования состояния бандла.\n\n" +
		"Needed to proxy the state of the bundle.")]
	public class AssetBundlePresenceStateProvider : IStateProvider
	{
		private string bundleName;

		public void Subscribe(out IResultSubscription<string> subscription, System.Action onChanged, IContextSeeker contextSeeker)
		{
			// Unlike the compound provider, this subscription also passes BundleName when
			// subscribing to bundle changes.
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => AssetBundleManager.Instance?
					.BundleChanged.Subscribe(ref holder.Subscription, null, BundleName, _ =>
					{
						onChanged();
					}),
				() => AssetBundleManager.Instance?.GetBundleItem(BundleName)?.PresenceState.ToString() ?? "Undefined",
				holder => holder.Subscription?.Unsubscribe()
			).Start();
		}

		[TangerineStaticProperty]
		[YuzuMember]
		public string BundleName
		{
			get => bundleName;
			[System.Obsolete("Yuzu Only")]
			set => bundleName = value;
		}

		/// <summary>
		/// Lists, for the editor, every string the getter can return.
		/// </summary>
		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => $"{EnumExtensions.EnumToJoinString<AssetBundleManager.BundlePresenceState>(", ")}, Undefined";
	}
}
