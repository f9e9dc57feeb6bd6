/*
 * Keeps a single aggregate asset bundle installed as the current one, and attaches each named
 * bundle to it as a packed bundle loaded from embedded resources or from disk. Bundles arrive in
 * two ways: direct AttachBundle/DetachBundle calls, and a merged list from registered attachment
 * providers that is rebuilt whenever a provider reports a change. Both paths go through
 * EnsureBundle and ClearBundle, which share one map from name to item and notify bundleChanged.
 * Each item runs a simulated update cycle (None, Checking, Downloading, Pended, Applying, back to
 * None) driven by flags and by timed tasks on the updates host, and reloads its bundle at the end.
 * Initialize must run before use, and Deinitialize undoes it in reverse order.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Exception = System.Exception;

using System.Linq;

namespace Cyvinix.Core1.Common.BundleManager
{
	public class BasicAssetBundleManager : AssetBundleManager.IManager
	{
		/// <summary>
		/// May be null: the timed steps of the update cycle then complete at once, and the watchdog
		/// is not hooked.
		/// </summary>
		private Node updatesHost;

		/// <summary>
		/// The one bundle installed as AssetBundle.Current; every loaded item bundle is attached to
		/// it and detached from it.
		/// </summary>
		private AggregateAssetBundle innerAggregateAssetBundle;
		/// <summary>
		/// One item per bundle name, whether it came from AttachBundle or from a provider; every
		/// query and aggregate below reads only this map.
		/// </summary>
		private readonly Dictionary<string, IInnerItem> bundleItemByBundleNameMap;
		private readonly FillStateHelper attachmentProvidersFillStateHelper;
		private readonly LockHelper<AssetBundleManager.IBundlesAttachmentProvider> attachmentProviders;
		private readonly SubscriptionHelper<string> bundleChanged;
		/// <summary>
		/// Merged provider bundles from the last fill, kept so the next fill can tell which names
		/// disappeared.
		/// </summary>
		private Dictionary<string, AssetBundleManager.BundleDescription> byAttachmentProvidersBundles;

		/// <summary>
		/// Raised with the file paths of a bundle just attached, or about to be removed, so
		/// listeners can reload those assets.
		/// </summary>
		private event Action<IEnumerable<AssetBundleManager.CurrentBundleChangedArg>> CurrentAssetBundleChanged;

		event Action<IEnumerable<AssetBundleManager.CurrentBundleChangedArg>> AssetBundleManager.IManager.CurrentAssetBundleChanged
		{
			add => CurrentAssetBundleChanged += value;
			remove => CurrentAssetBundleChanged -= value;
		}

		SubscriptionHelper<string> AssetBundleManager.IManager.BundleChanged => bundleChanged;

		LockHelper<AssetBundleManager.IBundlesAttachmentProvider> AssetBundleManager.IManager.AttachmentProviders => attachmentProviders;

		/// <summary>
		/// The lock helper's callbacks read attachmentProvidersFillStateHelper, which is assigned
		/// only at the end of this constructor, so no provider may be locked before construction
		/// finishes.
		/// </summary>
		public BasicAssetBundleManager(Node updatesHost)
		{
			this.updatesHost = updatesHost;

			innerAggregateAssetBundle = new AggregateAssetBundle();

			bundleItemByBundleNameMap = new Dictionary<string, IInnerItem>();
			byAttachmentProvidersBundles = new Dictionary<string, AssetBundleManager.BundleDescription>();

			Dictionary<AssetBundleManager.IBundlesAttachmentProvider, ValueHolderClass<ISubscription>> subscriptionByAttachmentProviderMap =
				new Dictionary<AssetBundleManager.IBundlesAttachmentProvider, ValueHolderClass<ISubscription>>();
			// On lock, stores the provider's change subscription in a holder filled by ref and
			// forwards its changes to the fill-state helper; on unlock, drops that subscription
			// and forces a refill so the provider's bundles are cleared.
			attachmentProviders = new LockHelper<AssetBundleManager.IBundlesAttachmentProvider>((provider) =>
			{
				ValueHolderClass<ISubscription> subscriptionValueHolder = new ValueHolderClass<ISubscription>();
				subscriptionByAttachmentProviderMap[provider] = subscriptionValueHolder;
				provider.Changed.Subscribe(ref subscriptionValueHolder.Value, attachmentProvidersFillStateHelper.ModelChangedForSubscription);
			}, provider =>
			{
				subscriptionByAttachmentProviderMap[provider].Value.Unsubscribe();
				attachmentProvidersFillStateHelper.ModelChanged(false);
			});

			bundleChanged = new BasicSubscriptionHelper<string>("BasicAssetBundleManager bundleChanged");

			// Its fill callback is FillStateAttachmentProviders; it only starts calling it after
			// Start in Initialize.
			attachmentProvidersFillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				onFillState: FillStateAttachmentProviders);
		}

		/// <summary>
		/// Nothing to do here: the manager keeps no per-reader state.
		/// </summary>
		void AssetBundleManager.IManager.EnterReading()
		{
		}

		void AssetBundleManager.IManager.ExitReading()
		{
		}

		/// <summary>
		/// Re-installs the aggregate for the calling thread if none is set yet or another bundle
		/// has replaced it.
		/// </summary>
		void AssetBundleManager.IManager.EnsureAssetBundleForCurrentThread()
		{
			if (!AssetBundle.Initialized || AssetBundle.Current != innerAggregateAssetBundle)
			{
				AssetBundle.SetCurrent(innerAggregateAssetBundle);
			}
		}

		/// <summary>
		/// Order matters: the aggregate must be current before the watchdog starts checking it and
		/// before the first provider fill attaches bundles.
		/// </summary>
		void AssetBundleManager.IManager.Initialize()
		{
			AssetBundle.Current = innerAggregateAssetBundle;
			if (updatesHost != null)
			{
				updatesHost.Updating += OnProcessWatchdog;
			}
			attachmentProvidersFillStateHelper.Start();
		}

		/// <summary>
		/// Reverse of Initialize: stop provider fills first, then unhook the watchdog, then clear
		/// Current, so the watchdog never sees the null.
		/// </summary>
		void AssetBundleManager.IManager.Deinitialize()
		{
			attachmentProvidersFillStateHelper.Stop();
			if (updatesHost != null)
			{
				updatesHost.Updating -= OnProcessWatchdog;
			}
			AssetBundle.Current = null;
		}

		/// <summary>
		/// Runs on every update tick of the host and throws as soon as any other code swaps
		/// AssetBundle.Current.
		/// </summary>
		private void OnProcessWatchdog(float delta)
		{
			if (AssetBundle.Current != innerAggregateAssetBundle)
			{
				throw new Exception("Changing of AssetBundle.Current is not allowed if AssetBundleManager is active. Now AssetBundle.Current = " + AssetBundle.Current);
			}
		}

		/// <summary>
		/// A new name gets an item that loads its bundle at once through Activate. A known name
		/// only has its description merged through Resetup. In both cases listeners hear about the
		/// name.
		/// </summary>
		private void EnsureBundle(AssetBundleManager.BundleDescription assetBundleDescription)
		{
			IInnerItem innerItem;
			if (!bundleItemByBundleNameMap.TryGetValue(assetBundleDescription.BundleName, out innerItem))
			{
				innerItem = new LocalInnerItem(assetBundleDescription, this);
				bundleItemByBundleNameMap.Add(assetBundleDescription.BundleName, innerItem);
				innerItem.Activate();
			}
			else
			{
				innerItem = bundleItemByBundleNameMap[assetBundleDescription.BundleName];
				innerItem.Resetup(assetBundleDescription);
			}

			bundleChanged.Notify(assetBundleDescription.BundleName);
		}

		/// <summary>
		/// An unknown name is a no-op and sends no notification. The item is dropped from the map
		/// before its bundle is unloaded.
		/// </summary>
		private void ClearBundle(string bundleName)
		{
			if (!bundleItemByBundleNameMap.TryGetValue(bundleName, out IInnerItem innerItem))
			{
				return;
			}
			bundleItemByBundleNameMap.Remove(bundleName);
			innerItem.DeactivateImmediately();
			bundleChanged.Notify(bundleName);
		}

		/// <summary>
		/// Rebuilds the provider bundle set. Descriptions sharing a name are folded together with
		/// SumLogically, starting from a critical, non-lightweight base. The new set is then diffed
		/// against the old one: with old {A, B} and new {B, C}, B and C go through EnsureBundle and
		/// A is cleared. Because the item map is shared, clearing A also removes it if it was
		/// attached directly.
		/// </summary>
		private void FillStateAttachmentProviders(bool animated)
		{
			Dictionary<string, AssetBundleManager.BundleDescription> newByAttachmentProvidersBundles = new Dictionary<string, AssetBundleManager.BundleDescription>();
			foreach (var provider in attachmentProviders.EnumerateKeysSafe())
			{
				foreach (var item in provider.EnumerateBundles())
				{
					if (!newByAttachmentProvidersBundles.TryGetValue(item.BundleName, out AssetBundleManager.BundleDescription existingItem))
					{
						existingItem = new AssetBundleManager.BundleDescription(item.BundleName, isCritical: true, isLightweight: false);
					}
					newByAttachmentProvidersBundles[item.BundleName] = AssetBundleManager.BundleDescription.SumLogically(existingItem, item);
				}
			}

			Dictionary<string, AssetBundleManager.BundleDescription> oldByAttachmentProvidersBundles = byAttachmentProvidersBundles;

			byAttachmentProvidersBundles = newByAttachmentProvidersBundles;

			// Works on a copy, so handlers notified from EnsureBundle cannot invalidate this loop
			// by touching the dictionary.
			foreach (var newItem in byAttachmentProvidersBundles.Values.ToList())
			{
				oldByAttachmentProvidersBundles.Remove(newItem.BundleName);
				EnsureBundle(newItem);
			}

			foreach (var oldItem in oldByAttachmentProvidersBundles.Values)
			{
				ClearBundle(oldItem.BundleName);
			}
		}

		void AssetBundleManager.IManager.AttachBundle(AssetBundleManager.BundleDescription assetBundleDescription)
		{
			EnsureBundle(assetBundleDescription);
		}

		void AssetBundleManager.IManager.DetachBundle(string bundleName)
		{
			ClearBundle(bundleName);
		}

		/// <summary>
		/// Only raises the ApplyPending flag on each item; items leave Pended once their state
		/// helper processes the flag.
		/// </summary>
		void AssetBundleManager.IManager.ApplyPending()
		{
			foreach (var innerItem in bundleItemByBundleNameMap.Values)
			{
				innerItem.ApplyPending();
			}
		}

		IEnumerable<AssetBundleManager.IBundleItem> AssetBundleManager.IManager.EnumerateAttachedBundles()
		{
			foreach (var bundleName in bundleItemByBundleNameMap.Keys)
			{
				yield return GetBundleItemInner(bundleName);
			}
		}

		AssetBundleManager.IBundleItem AssetBundleManager.IManager.GetBundleItem(string bundleName) => GetBundleItemInner(bundleName);

		/// <summary>
		/// Names that are not attached get a placeholder that reports Unattached, no updating and
		/// default progress, so callers never receive null.
		/// </summary>
		private AssetBundleManager.IBundleItem GetBundleItemInner(string bundleName)
		{
			if (!bundleItemByBundleNameMap.TryGetValue(bundleName, out IInnerItem innerItem))
			{
				return new UnattachedBundleItem(bundleName);
			}
			else
			{
				return innerItem.BuildBundleItem();
			}
		}

		/// <summary>
		/// Sums the progress of every item; with no items the result is a default DownloadProgress.
		/// </summary>
		DownloadProgress AssetBundleManager.IManager.GetAllBundlesDownloadProgress()
		{
			DownloadProgress downloadProgress = new DownloadProgress();
			foreach (var innerItem in bundleItemByBundleNameMap.Values)
			{
				downloadProgress += innerItem.GetDownloadProgress();
			}
			return downloadProgress;
		}

		/// <summary>
		/// True when a critical item has no loaded bundle, for example because its load threw in
		/// Reapply.
		/// </summary>
		bool AssetBundleManager.IManager.HasCriticalInvalid() =>
			bundleItemByBundleNameMap.Values
			.Any(item => item.BundleDescription.IsCritical && item.BuildBundleItem().PresenceState != AssetBundleManager.BundlePresenceState.AttachedPresent);

		/// <summary>
		/// Like HasCriticalInvalid, but also true while any item's cycle is away from its initial
		/// state.
		/// </summary>
		bool AssetBundleManager.IManager.HasValidating() =>
			bundleItemByBundleNameMap.Values
			.Any(innerItem => innerItem.IsUpdating() || innerItem.BundleDescription.IsCritical && innerItem.BuildBundleItem().PresenceState != AssetBundleManager.BundlePresenceState.AttachedPresent);

		bool AssetBundleManager.IManager.HasDownloadings() => bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsDownloading());

		bool AssetBundleManager.IManager.HasChecking() => bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsChecking());

		bool AssetBundleManager.IManager.HasApplyings() => bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsApplying());

		/// <summary>
		/// Collapses the item states by fixed priority: Downloading, then Checking, Applying,
		/// Pended, otherwise None. With one item Pended and one Checking, the result is Checking.
		/// </summary>
		AssetBundleManager.BundleCompoundUpdatingState AssetBundleManager.IManager.GetCompoundUpdatingState()
		{
			HashSet<AssetBundleManager.BundleUpdatingState> updatingStates = new HashSet<AssetBundleManager.BundleUpdatingState>();
			foreach (var item in bundleItemByBundleNameMap.Values)
			{
				updatingStates.Add(item.BuildBundleItem().UpdatingState);
			}
			if (updatingStates.Contains(AssetBundleManager.BundleUpdatingState.Downloading))
			{
				return AssetBundleManager.BundleCompoundUpdatingState.Downloading;
			}
			if (updatingStates.Contains(AssetBundleManager.BundleUpdatingState.Checking))
			{
				return AssetBundleManager.BundleCompoundUpdatingState.Checking;
			}
			if (updatingStates.Contains(AssetBundleManager.BundleUpdatingState.Applying))
			{
				return AssetBundleManager.BundleCompoundUpdatingState.Applying;
			}
			if (updatingStates.Contains(AssetBundleManager.BundleUpdatingState.Pended))
			{
				return AssetBundleManager.BundleCompoundUpdatingState.Pended;
			}
			return AssetBundleManager.BundleCompoundUpdatingState.None;
		}

		/// <summary>
		/// The attached form of one bundle. It owns the loaded PackedAssetBundle and a fake network
		/// update cycle, and it also serves as its own public bundle item.
		/// </summary>
		private class LocalInnerItem : IInnerItem, AssetBundleManager.IBundleItem
		{
			/// <summary>
			/// One-shot signals consumed by ProcessStateInner; each one moves the cycle out of
			/// exactly one state.
			/// </summary>
			private enum NetSimulationStateFlag
			{
				StartSimulation,
				Checked,
				Downloaded,
				ApplyPending,
				Applied
			}

			private readonly BasicAssetBundleManager manager;
			private readonly StateHelper<AssetBundleManager.BundleUpdatingState, NetSimulationStateFlag> netSimulationStateHelper;
			/// <summary>
			/// Simulated bytes, set only by NetworkingSimulate and reset to 0/0 when the download
			/// ends.
			/// </summary>
			private DownloadProgress netSimulationDownloadProgress;
			private AssetBundleManager.BundleDescription bundleDescription;
			private AssetBundle assetBundle;

			AssetBundleManager.BundleDescription IInnerItem.BundleDescription => bundleDescription;

			AssetBundleManager.BundleDescription AssetBundleManager.IBundleItem.BundleDescription => bundleDescription;

			/// <summary>
			/// Presence reflects only whether the last load succeeded, not the update cycle.
			/// </summary>
			AssetBundleManager.BundlePresenceState AssetBundleManager.IBundleItem.PresenceState
			{
				get
				{
					if (assetBundle != null)
					{
						return AssetBundleManager.BundlePresenceState.AttachedPresent;
					}
					return AssetBundleManager.BundlePresenceState.AttachedMissing;
				}
			}

			AssetBundleManager.BundleUpdatingState AssetBundleManager.IBundleItem.UpdatingState => netSimulationStateHelper.Value;

			public string CurrentVersion => "";

			public string ActualVersion => "";

			public LocalInnerItem(AssetBundleManager.BundleDescription bundleDescription, BasicAssetBundleManager manager)
			{
				this.bundleDescription = bundleDescription;
				this.manager = manager;
				// Starts in the default state, with ProcessStateInner as the processing step and
				// StateChangedInner as the state-change callback.
				netSimulationStateHelper = new StateHelper<AssetBundleManager.BundleUpdatingState, NetSimulationStateFlag>(default, new Action(ProcessStateInner), new StateHelper<AssetBundleManager.BundleUpdatingState>.OnStateChangedDelegate(StateChangedInner));
			}

			/// <summary>
			/// On entering a state, schedules the event that lets it finish: Checked after 0.6, the
			/// simulated download, or Applied after 1. Without a host, the flag is raised
			/// immediately. Every state change, including the return to None, notifies listeners of
			/// the bundle name.
			/// </summary>
			private void StateChangedInner(AssetBundleManager.BundleUpdatingState newState, AssetBundleManager.BundleUpdatingState oldState)
			{
				switch (newState)
				{
				case AssetBundleManager.BundleUpdatingState.Checking:
				{
					if (manager.updatesHost == null)
					{
						netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.Checked);
					}
					else
					{
						manager.updatesHost.Tasks.Add(Task.Delay(0.6f, delegate
						{
							netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.Checked);
						}));
					}
					break;
				}
				case AssetBundleManager.BundleUpdatingState.Downloading:
				{
					if (manager.updatesHost == null)
					{
						netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.Downloaded);
					}
					else
					{
						manager.updatesHost.Tasks.Add(NetworkingSimulate());
					}

					break;
				}
				case AssetBundleManager.BundleUpdatingState.Applying:
				{
					if (manager.updatesHost == null)
					{
						netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.Applied);
					}
					else
					{
						manager.updatesHost.Tasks.Add(Task.Delay(1f, delegate
						{
							netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.Applied);
						}));
					}

					break;
				}
				}
				manager.bundleChanged.Notify(bundleDescription.BundleName);
			}

			/// <summary>
			/// Advances one state per consumed flag. From Pended, ConsumeFlag is evaluated first,
			/// so a pending apply flag is used up even when the bundle is lightweight; lightweight
			/// bundles move on without waiting for ApplyPending. On Applied, the bundle is reloaded
			/// before the state returns to None.
			/// </summary>
			private void ProcessStateInner()
			{
				switch (netSimulationStateHelper.Value)
				{
				case AssetBundleManager.BundleUpdatingState.None:
					if (netSimulationStateHelper.ConsumeFlag(NetSimulationStateFlag.StartSimulation))
					{
						netSimulationStateHelper.Value = AssetBundleManager.BundleUpdatingState.Checking;
					}
					break;
				case AssetBundleManager.BundleUpdatingState.Checking:
					if (netSimulationStateHelper.ConsumeFlag(NetSimulationStateFlag.Checked))
					{
						netSimulationStateHelper.Value = AssetBundleManager.BundleUpdatingState.Downloading;
					}
					break;
				case AssetBundleManager.BundleUpdatingState.Downloading:
					if (netSimulationStateHelper.ConsumeFlag(NetSimulationStateFlag.Downloaded))
					{
						netSimulationStateHelper.Value = AssetBundleManager.BundleUpdatingState.Pended;
					}
					break;
				case AssetBundleManager.BundleUpdatingState.Pended:
					if (netSimulationStateHelper.ConsumeFlag(NetSimulationStateFlag.ApplyPending) || bundleDescription.IsLightweight)
					{
						netSimulationStateHelper.Value = AssetBundleManager.BundleUpdatingState.Applying;
					}
					break;
				case AssetBundleManager.BundleUpdatingState.Applying:
					if (netSimulationStateHelper.ConsumeFlag(NetSimulationStateFlag.Applied))
					{
						Reapply();
						netSimulationStateHelper.Value = AssetBundleManager.BundleUpdatingState.None;
					}
					break;
				}
			}

			/// <summary>
			/// Unloads any current bundle first, so a failed reload leaves the item AttachedMissing
			/// instead of holding the stale bundle.
			/// </summary>
			private void Reapply()
			{
				if (assetBundle != null)
				{
					manager.innerAggregateAssetBundle.Detach(assetBundle);
					assetBundle.Dispose();
					assetBundle = null;
				}

				try
				{
					string bundlePath = NativeEnvironment.Instance.ProcessBundleShortNameToPlatformDependent(bundleDescription.BundleName);

					// Three sources are tried in order: an embedded resource named
					// "{assembly}.{path}" in the resource assembly, the built-in bundles path, or
					// the platform path itself.
					if (NativeEnvironment.Instance.TryGetResourceAssembly(out var resourceAssemblyName))
					{
						assetBundle = new PackedAssetBundle($"{resourceAssemblyName}.{bundlePath}", resourceAssemblyName);
					}
					else
					{
						if (NativeEnvironment.Instance.CheckBundleIsBuiltIn(bundleDescription.BundleName, out var assetBundlesPath, out var manifestBundlePath))
						{
							assetBundle = new PackedAssetBundle(assetBundlesPath);
						}
						else
						{
							assetBundle = new PackedAssetBundle(bundlePath);
						}
					}
				}
				catch (Exception)
				{
					assetBundle = null;
				}

				if (assetBundle != null)
				{
					manager.innerAggregateAssetBundle.Attach(assetBundle);
					// The file list is passed lazily, and the bundle stays attached afterwards, so
					// listeners may enumerate it later.
					manager.CurrentAssetBundleChanged?.Invoke(assetBundle.EnumerateFiles(null, null).Select(path => new AssetBundleManager.CurrentBundleChangedArg(path)));
				}
			}

			void IInnerItem.Activate()
			{
				Reapply();
			}

			void IInnerItem.DeactivateImmediately()
			{
				if (assetBundle != null)
				{
					// ToList reads the file names while the bundle is still open, so listeners can
					// enumerate the paths after the Dispose below.
					manager.CurrentAssetBundleChanged?.Invoke(assetBundle.EnumerateFiles(null, null).ToList().Select(path => new AssetBundleManager.CurrentBundleChangedArg(path)));
					manager.innerAggregateAssetBundle.Detach(assetBundle);
					assetBundle.Dispose();
				}

				assetBundle = null;
			}

			/// <summary>
			/// Items are keyed by name, so a different name is a caller error. An equal description
			/// changes nothing. Otherwise the merged description is kept and state processing runs
			/// again, which lets a description that became lightweight move a Pended item on.
			/// </summary>
			void IInnerItem.Resetup(AssetBundleManager.BundleDescription newBundleDescription)
			{
				if (bundleDescription.BundleName != newBundleDescription.BundleName)
				{
					throw new InvalidOperationException("Bundle descriptions bundle names must be identical \"" + bundleDescription.BundleName + "\" != \"" + newBundleDescription.BundleName + "\"");
				}

				if (bundleDescription.Equals(newBundleDescription))
				{
					return;
				}

				bundleDescription = AssetBundleManager.BundleDescription.SumLogically(bundleDescription, newBundleDescription);
				netSimulationStateHelper.ProcessState();
			}

            /// <summary>
            /// Starts the cycle; only the None state consumes this flag, so raising it mid-cycle
            /// leaves it waiting until the cycle returns to None.
            /// </summary>
            void IInnerItem.ForceNetUpdate()
			{
				netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.StartSimulation);
			}

			void IInnerItem.ApplyPending()
			{
				netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.ApplyPending);
			}

			AssetBundleManager.IBundleItem IInnerItem.BuildBundleItem() => this;

			DownloadProgress IInnerItem.GetDownloadProgress() => netSimulationDownloadProgress;

			/// <summary>
			/// True whenever the cycle is away from the default state the helper was created with.
			/// </summary>
			bool IInnerItem.IsUpdating() => netSimulationStateHelper.Value != default;

			bool IInnerItem.IsApplying() => netSimulationStateHelper.Value == AssetBundleManager.BundleUpdatingState.Applying;

			public bool IsDownloading() => netSimulationStateHelper.Value == AssetBundleManager.BundleUpdatingState.Downloading;

			public bool IsChecking() => netSimulationStateHelper.Value == AssetBundleManager.BundleUpdatingState.Checking;

			DownloadProgress AssetBundleManager.IBundleItem.GetDownloadProgress() => netSimulationDownloadProgress;

			/// <summary>
			/// Fakes a 10,000,000-byte download lasting 4 time units for critical bundles and 8
			/// otherwise, yielding 0.1 between updates. A critical bundle 2 units in has progress
			/// 0.5, so it reports 5,000,000 bytes. At the end it reports the full size for one more
			/// step, then resets to 0/0 and raises Downloaded.
			/// </summary>
			private IEnumerator<object> NetworkingSimulate()
			{
				netSimulationDownloadProgress = new DownloadProgress(0L, 10000000L);
				var startTime = TimeManager.Instance.Now;
				while (true)
				{
					double progress = Math.Min(1.0, (TimeManager.Instance.Now - startTime).TotalSeconds / (bundleDescription.IsCritical ? 4.0 : 8.0));
					if (progress >= 1.0)
					{
						break;
					}
					netSimulationDownloadProgress = new DownloadProgress((long)(netSimulationDownloadProgress.TotalBytes * progress), netSimulationDownloadProgress.TotalBytes);
					yield return 0.1;
				}
				netSimulationDownloadProgress = new DownloadProgress(netSimulationDownloadProgress.TotalBytes, netSimulationDownloadProgress.TotalBytes);

				yield return 0.1;

				netSimulationDownloadProgress = new DownloadProgress(0L, 0L);
				netSimulationStateHelper.RiseFlag(NetSimulationStateFlag.Downloaded);
			}

			/// <summary>
			/// Answers whether a bundle could be loaded, without loading it: it looks for the
			/// embedded resource in the loaded assembly of that name, or else checks the file path.
			/// Any exception, including more than one loaded assembly with that name, yields false.
			/// </summary>
			public static bool CalculateIsBundleExists(string bundleName)
			{
				bool CheckAssemblyResource(string resourceId, string assemblyName)
				{
					var assembly = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(n => n.GetName().Name == assemblyName);
					if (assembly == null)
					{
						return false;
					}

					var resourceNames = assembly.GetManifestResourceNames();
					return resourceNames.Contains(resourceId);
				}

				bool isExisting;
				try
				{
					string bundlePath = NativeEnvironment.Instance.ProcessBundleShortNameToPlatformDependent(bundleName);
					if (NativeEnvironment.Instance.TryGetResourceAssembly(out var resourceAssemblyName))
					{
						isExisting = CheckAssemblyResource($"{resourceAssemblyName}.{bundlePath}", resourceAssemblyName);
					}
					else
					{
						isExisting = System.IO.File.Exists(bundlePath);
					}
				}
				catch (Exception)
				{
					isExisting = false;
				}
				return isExisting;
			}
		}

		/// <summary>
		/// Stands in for names that are not attached; its description uses the same critical,
		/// non-lightweight defaults that provider merging starts from.
		/// </summary>
		private class UnattachedBundleItem : AssetBundleManager.IBundleItem
		{
			private readonly AssetBundleManager.BundleDescription bundleDescription;

			AssetBundleManager.BundleDescription AssetBundleManager.IBundleItem.BundleDescription => bundleDescription;

			AssetBundleManager.BundlePresenceState AssetBundleManager.IBundleItem.PresenceState => AssetBundleManager.BundlePresenceState.Unattached;

			AssetBundleManager.BundleUpdatingState AssetBundleManager.IBundleItem.UpdatingState => AssetBundleManager.BundleUpdatingState.None;

			public string CurrentVersion => "";

			public string ActualVersion => "";

			public UnattachedBundleItem(string bundleName)
			{
				bundleDescription = new AssetBundleManager.BundleDescription(bundleName, isCritical: true, isLightweight: false);
			}

			DownloadProgress AssetBundleManager.IBundleItem.GetDownloadProgress() => default;
		}

		/// <summary>
		/// The contract the manager uses to drive an attached bundle: activation, description
		/// merging, removal, the apply signal and the state queries behind its aggregates.
		/// </summary>
		private interface IInnerItem
		{
			AssetBundleManager.BundleDescription BundleDescription { get; }

			void Activate();

			void Resetup(AssetBundleManager.BundleDescription assetBundleDescription);

			void DeactivateImmediately();

			void ApplyPending();

			AssetBundleManager.IBundleItem BuildBundleItem();

			DownloadProgress GetDownloadProgress();

			bool IsUpdating();

			bool IsDownloading();

			bool IsChecking();

			bool IsApplying();

            void ForceNetUpdate();
		}
	}
}
