/*
 * Tracks the DLC asset bundles that are attached to one shared aggregate asset bundle, and reports
 * their state. Bundles come from attachment providers and from direct AttachBundle and
 * DetachBundle calls. When any provider changes, FillStateAttachmentProviders merges every
 * provider's descriptions by name. It then calls EnsureBundle for each merged name and ClearBundle
 * for names that are no longer listed. Each DlcBundleItem gets its DlcBundle from
 * DlcBundleManager.Instance and attaches it to the shared aggregate. It forwards the bundle's
 * changes into BundleChanged under the bundle name. Status queries such as
 * GetCompoundUpdatingState and HasDownloadings scan the item map on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lime;
using Yuzu;
using Yuzu.Json;
using DlcBundles;
using Cyvinix.Core1.Common.StorageManagement;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Store;
using static Cyvinix.Core1.Common.BundleManager.AssetBundleManager;
using static Cyvinix.Core1.Common.Yuzu.PersistenceLibrary;
using System.IO;
using Quarenia.Network.RequestActions;
using Exception = System.Exception;
using Environment = System.Environment;

namespace CyvaNex.Common.BundleManager
{
	/// <summary>
	/// One manager owns the item map, the aggregate bundle and the lock that every bundle it
	/// creates shares.
	/// </summary>
	public class ExtensionsDlcBundleManager : IManager
	{
		/// <summary>
		/// Notified with a bundle name when that item's bundle reports a change, and once more when
		/// ClearBundle removes the name.
		/// </summary>
		public SubscriptionHelper<string> BundleChanged { get; }

		/// <summary>
		/// Adding a provider subscribes the fill helper to the provider's Changed. Removing a
		/// provider unsubscribes it and calls ModelChanged, so the next fill rebuilds the bundle
		/// set without that provider.
		/// </summary>
		public LockHelper<IBundlesAttachmentProvider> AttachmentProviders { get; }

		private readonly Node updatesHost;
		private readonly BundleManagerConfiguration bundleManagerConfiguration;
		private readonly BundleManagerSettings settings;

		private readonly AggregateAssetBundle innerAggregateAssetBundle;

		/// <summary>
		/// One inner item per bundle name. Its keys are the set of attached bundles that
		/// enumeration, progress and every status query walk.
		/// </summary>
		private readonly Dictionary<string, IInnerItem> bundleItemByBundleNameMap = new Dictionary<string, IInnerItem>();

		/// <summary>
		/// Kept apart from the item map so that ClearBundle can unsubscribe a name's forwarding
		/// before it deactivates the item.
		/// </summary>
		private readonly Dictionary<string, ISubscription> bundleItemChangedSubscriptionsByBundleNameMap = new Dictionary<string, ISubscription>();
		/// <summary>
		/// The merged provider set from the last fill. It is replaced whole on each fill and then
		/// compared with the new set to find names that dropped out.
		/// </summary>
		private Dictionary<string, BundleDescription> byAttachmentProvidersBundles = new Dictionary<string, BundleDescription>();

		private readonly FillStateHelper attachmentProvidersFillStateHelper;

		/// <summary>
		/// Supports recursion, so nested EnterReading calls on one thread are allowed. The same
		/// instance goes into every BundleConfig built in Activate.
		/// </summary>
		private readonly ReaderWriterLockSlim readWriteLock;

		public ExtensionsDlcBundleManager(Node updatesHost)
		{
			this.updatesHost = updatesHost;
			readWriteLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
			// The stream is disposed as soon as the settings object has been read from it.
			using (var stream = NativeEnvironment.Instance.GetBuiltInSettingsFileStream())
			{
				settings = ForSettings.ReadObject<BundleManagerSettings>(null, stream);
			}
			bundleManagerConfiguration = new BundleManagerConfiguration(settings);
			
			innerAggregateAssetBundle = new AggregateAssetBundle();

			// Captured by both provider lambdas. The holder is a class, so the subscription that
			// Subscribe writes through ref stays reachable for a later Unsubscribe.
			var subscriptionByAttachmentProviderMap = new Dictionary<IBundlesAttachmentProvider, ValueHolderClass<ISubscription>>();
			AttachmentProviders = new LockHelper<IBundlesAttachmentProvider>(
				provider =>
				{
					var subscription = new ValueHolderClass<ISubscription>();
					// The helper field is read when this lambda runs, not when it is created. Its
					// assignment a few lines below is therefore in time for any provider added
					// after construction.
					provider.Changed.Subscribe(ref subscription.Value, null, attachmentProvidersFillStateHelper.ModelChangedForSubscription);
					subscriptionByAttachmentProviderMap[provider] = subscription;
				},
				provider =>
				{
					subscriptionByAttachmentProviderMap[provider].Value.Unsubscribe();
					attachmentProvidersFillStateHelper.ModelChanged(null, false);
				}
			);
			BundleChanged = new BasicSubscriptionHelper<string>("ExtensionsDlcBundleManager BundleChanged");
			// FillStateAttachmentProviders is the refill callback that this helper invokes.
			attachmentProvidersFillStateHelper = new FillStateHelper(false, true, false, FillStateAttachmentProviders);
		}

		private event Action<IEnumerable<CurrentBundleChangedArg>> CurrentAssetBundleChanged;

		/// <summary>
		/// The explicit IManager event only forwards add and remove to the private backing event.
		/// </summary>
		event Action<IEnumerable<CurrentBundleChangedArg>> IManager.CurrentAssetBundleChanged
		{
			add => CurrentAssetBundleChanged += value;
			remove => CurrentAssetBundleChanged -= value;
		}

		/// <summary>
		/// On first sight of a name, creates and activates a new item. For a known name, it merges
		/// the new description into the existing item through Resetup.
		/// </summary>
		void EnsureBundle(BundleDescription assetBundleDescription)
		{
			var bundleName = assetBundleDescription.BundleName;
			IInnerItem innerItem;
			if (!bundleItemByBundleNameMap.TryGetValue(bundleName, out innerItem))
			{
				innerItem = new DlcBundleItem(assetBundleDescription, this);
				innerItem.Activate();
				bundleItemByBundleNameMap[assetBundleDescription.BundleName] = innerItem;
			}
			else
			{
				innerItem = bundleItemByBundleNameMap[assetBundleDescription.BundleName];
				innerItem.Resetup(assetBundleDescription);
			}
			ISubscription bundleChangedSubscription;
			// Subscribes only once per name, so repeated EnsureBundle calls for the same name do
			// not stack BundleChanged notifications.
			if (!bundleItemChangedSubscriptionsByBundleNameMap.TryGetValue(bundleName, out bundleChangedSubscription))
			{
				ISubscription subscription = null;
				innerItem.Changed.Subscribe(ref subscription, null, () =>
				{
					BundleChanged.Notify(assetBundleDescription.BundleName);
				});
				bundleItemChangedSubscriptionsByBundleNameMap[bundleName] = subscription;
			}
		}

		/// <summary>
		/// Does nothing for unknown names. Unsubscribing before DeactivateImmediately means no
		/// change raised during the detach is forwarded. The single Notify at the end reports the
		/// removal instead.
		/// </summary>
		void ClearBundle(string bundleName)
		{
			IInnerItem innerItem;
			if (!bundleItemByBundleNameMap.TryGetValue(bundleName, out innerItem))
				return;
			if (bundleItemChangedSubscriptionsByBundleNameMap.TryGetValue(bundleName, out ISubscription subscription))
			{
				subscription.Unsubscribe();
				bundleItemChangedSubscriptionsByBundleNameMap.Remove(bundleName);
			}
			bundleItemByBundleNameMap.Remove(bundleName);
			innerItem.DeactivateImmediately();
			BundleChanged.Notify(bundleName);
		}

		/// <summary>
		/// Builds one description per name across all providers. Each name starts from a seed that
		/// is lightweight and not critical, then every provider's entry is folded in. For example,
		/// two providers that both list "maps" give SumLogically(SumLogically(seed, A), B).
		/// </summary>
		private void FillStateAttachmentProviders(bool animated)
		{
			var newAssetBundleGroups = new Dictionary<string, BundleDescription>();
			foreach (var provider in AttachmentProviders.EnumerateKeysSafe())
			{
				foreach (var assetBundleDescription in provider.EnumerateBundles())
				{
					BundleDescription newAssetBundleDescription;
					if (!newAssetBundleGroups.TryGetValue(assetBundleDescription.BundleName, out newAssetBundleDescription))
					{
						newAssetBundleDescription = new BundleDescription(assetBundleDescription.BundleName, isLightweight: true, isCritical: false);
					}
					newAssetBundleGroups[assetBundleDescription.BundleName] = BundleDescription.SumLogically(newAssetBundleDescription, assetBundleDescription);
				}
			}
			// The old map is swapped out first and then trimmed, so that only names missing from
			// the new set remain in it.
			var oldAssetBundleGroups = byAttachmentProvidersBundles;
			byAttachmentProvidersBundles = newAssetBundleGroups;
			foreach (var newBundleDescription in byAttachmentProvidersBundles.Values.ToList())
			{
				// Example: old names {a, b} and new names {b, c}. Here b and c are ensured, the
				// old map is left with {a}, and only a is cleared below.
				oldAssetBundleGroups.Remove(newBundleDescription.BundleName);
				EnsureBundle(newBundleDescription);
			}
			foreach (var outdatedGroup in oldAssetBundleGroups.Values)
			{
				// The item map is shared with AttachBundle. A name that the providers drop is
				// cleared even if it was also attached directly.
				ClearBundle(outdatedGroup.BundleName);
			}
		}

		/// <summary>
		/// Returns null for an unknown name. For a DlcBundleItem, BuildBundleItem returns the live
		/// item itself.
		/// </summary>
		IBundleItem GetBundleItemInner(string bundleName)
		{
			if (!bundleItemByBundleNameMap.TryGetValue(bundleName, out var innerItem))
			{
				return null;
			}
			return innerItem.BuildBundleItem();
		}

		/// <summary>
		/// Each item installs its patches only when its bundle is in WaitForInstall. Any other
		/// state is left untouched.
		/// </summary>
		public void ApplyPending()
		{
			foreach (var innerItem in bundleItemByBundleNameMap.Values)
			{
				innerItem.ApplyPending();
			}
		}

		public void AttachBundle(BundleDescription assetBundleDescription)
		{
			EnsureBundle(assetBundleDescription);
		}

		public void DetachBundle(string bundleId)
		{
			ClearBundle(bundleId);
		}

		/// <summary>
		/// A lazy iterator over the live dictionary keys. Attaching or detaching while a caller is
		/// still enumerating makes Dictionary throw InvalidOperationException.
		/// </summary>
		public IEnumerable<IBundleItem> EnumerateAttachedBundles()
		{
			foreach (var bundleName in bundleItemByBundleNameMap.Keys)
			{
				yield return GetBundleItemInner(bundleName);
			}
		}

		/// <summary>
		/// Adds up the items' progress with DownloadProgress's + operator. With no items, the
		/// result is a default-constructed DownloadProgress.
		/// </summary>
		public DownloadProgress GetAllBundlesDownloadProgress()
		{
			var sumDownloadProgress = new DownloadProgress();
			foreach (var innerItem in bundleItemByBundleNameMap.Values)
			{
				sumDownloadProgress += innerItem.GetDownloadProgress();
			}
			return sumDownloadProgress;
		}

		public IBundleItem GetBundleItem(string bundleId)
		{
			return GetBundleItemInner(bundleId);
		}

		/// <summary>
		/// Priority is Downloading, then Checking, Applying and Pended. With no attached bundles
		/// the result is None.
		/// </summary>
		public BundleCompoundUpdatingState GetCompoundUpdatingState()
		{
			// Collects only the distinct states. For example, items in Pended, Checking and None
			// give the set {Pended, Checking, None}, and the result is Checking.
			var innerStates = new HashSet<BundleUpdatingState>();
			foreach (var innerItem in bundleItemByBundleNameMap.Values)
			{
				innerStates.Add(innerItem.BuildBundleItem().UpdatingState);
			}
			if(innerStates.Contains(BundleUpdatingState.Downloading))
			{
				return BundleCompoundUpdatingState.Downloading;
			}
			if (innerStates.Contains(BundleUpdatingState.Checking))
			{
				return BundleCompoundUpdatingState.Checking;
			}
			if(innerStates.Contains(BundleUpdatingState.Applying))
			{
				return BundleCompoundUpdatingState.Applying;
			}
			if (innerStates.Contains(BundleUpdatingState.Pended))
			{
				return BundleCompoundUpdatingState.Pended;
			}
			return BundleCompoundUpdatingState.None;
		}

		bool IManager.HasCriticalInvalid()
		{
			// True when a critical bundle is not AttachedPresent, whatever its updating state.
			return bundleItemByBundleNameMap.Values.Any(item => item.BundleDescription.IsCritical && item.BuildBundleItem().PresenceState != BundlePresenceState.AttachedPresent);
		}

		bool IManager.HasValidating()
		{
			// && binds tighter than ||. A non-critical item therefore counts only through
			// IsValidating, while a critical item also counts whenever its bundle is not valid.
			return bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsValidating() || innerItem.BundleDescription.IsCritical && innerItem.BuildBundleItem().PresenceState != BundlePresenceState.AttachedPresent);
		}

		bool IManager.HasDownloadings()
		{
			return bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsDownloading());
		}

		bool IManager.HasChecking()
		{
			return bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsChecking());
		}

		bool IManager.HasApplyings()
		{
			return bundleItemByBundleNameMap.Values.Any(innerItem => innerItem.IsApplying());
		}

		/// <summary>
		/// Must be paired with ExitReading on the same thread, because ReaderWriterLockSlim
		/// requires the thread that took the read lock to release it.
		/// </summary>
		void IManager.EnterReading()
		{
			readWriteLock.EnterReadLock();
		}

		void IManager.ExitReading()
		{
			readWriteLock.ExitReadLock();
		}

		void IManager.EnsureAssetBundleForCurrentThread()
		{
			// Sets the aggregate as current for this thread only when nothing has been initialized
			// yet or a different bundle is current.
			if (!AssetBundle.Initialized || AssetBundle.Current != innerAggregateAssetBundle)
			{
				AssetBundle.SetCurrent(innerAggregateAssetBundle, false);
			}
		}

		/// <summary>
		/// Sets the aggregate as current and configures DlcBundleManager before starting the fill
		/// helper, whose first fill may activate bundles.
		/// </summary>
		void IManager.Initialize()
		{
			AssetBundle.Current = innerAggregateAssetBundle;
			DlcBundleManager.Initialize(bundleManagerConfiguration);
			attachmentProvidersFillStateHelper.Start();
		}

		void IManager.Deinitialize()
		{
			// Stops provider refills before AssetBundle.Current is cleared. The Updating handler
			// is removed only when a host was given.
			attachmentProvidersFillStateHelper.Stop();
			if (updatesHost != null)
			{
				updatesHost.Updating -= OnProcessWatchdog;
			}
			AssetBundle.Current = null;
		}

		/// <summary>
		/// Throws if anything has replaced AssetBundle.Current with a different bundle.
		/// </summary>
		private void OnProcessWatchdog(float delta)
		{
			if (AssetBundle.Current != innerAggregateAssetBundle)
			{
				throw new Exception($"Changing of AssetBundle.Current is not allowed if AssetBundleManager is active. Now AssetBundle.Current = {AssetBundle.Current}");
			}
		}

		/// <summary>
		/// Exposes the built-in settings to DlcBundleManager. ServerUrl is the first configured
		/// URL, or null when the list is empty.
		/// </summary>
		private class BundleManagerConfiguration : IDlcBundleManagerConfiguration
		{
			public string ServerUrl { get; set; }

			private readonly BundleManagerSettings settings;

			public BundleManagerConfiguration(BundleManagerSettings settings)
			{
				this.settings = settings;
				ServerUrl = settings.BundleServerUrls.FirstOrDefault();
			}

			bool IDlcBundleManagerConfiguration.CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName)
			{
				return NativeEnvironment.Instance.CheckBundleIsBuiltIn(bundleId, out path, out assemblyName);
			}

			/// <summary>
			/// Resolves to the ApplicationData folder joined with the current app domain's friendly
			/// name.
			/// </summary>
			string IDlcBundleManagerConfiguration.GetLocalBundleStoragePath()
			{
				var assemblyFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				assemblyFolder = Path.Combine(assemblyFolder, AppDomain.CurrentDomain.FriendlyName);
				return assemblyFolder;
			}

			string IDlcBundleManagerConfiguration.GetAppVersion()
			{
				return settings.BuildVersionName;
			}

			string IDlcBundleManagerConfiguration.GetPathToBundleInfo(string bundleId)
			{
				// Joins the server URL, the app version and the platform-dependent bundle name
				// plus ".json", using Path.Combine's separator. When ServerUrl is null,
				// Path.Combine throws ArgumentNullException.
				return Path.Combine(ServerUrl, ((IDlcBundleManagerConfiguration)this).GetAppVersion(), NativeEnvironment.Instance.ProcessBundleShortNameToPlatformDependent(bundleId) + ".json");
			}

			string IDlcBundleManagerConfiguration.GetServerUrl()
			{
				return ServerUrl;
			}

			BundleVersionInfo IDlcBundleManagerConfiguration.GetBundleVersionInfo(string bundleId)
			{
				// Looked up by the platform-dependent bundle name. An unknown name returns the
				// default BundleVersionInfo.
				if (settings.VersionInfo.TryGetValue(NativeEnvironment.Instance.ProcessBundleShortNameToPlatformDependent(bundleId), out var version))
				{
					return version;
				}
				return default;
			}
		}

		/// <summary>
		/// The per-bundle contract that the manager uses for lifecycle, merging and status queries.
		/// </summary>
		private interface IInnerItem
		{
			SubscriptionHelper Changed { get; }
			BundleDescription BundleDescription { get; }

			void Activate();
			void Resetup(BundleDescription assetBundleDescription);
			void DeactivateImmediately();
			void ApplyPending();
			IBundleItem BuildBundleItem();
			DownloadProgress GetDownloadProgress();
			bool IsValidating();
			bool IsDownloading();
			bool IsChecking();
			bool IsApplying();
			void ForceNetUpdate();
		}

		/// <summary>
		/// Serves as both the inner item and the public IBundleItem, so the views that callers
		/// receive reflect the live bundle state.
		/// </summary>
		private class DlcBundleItem : IInnerItem, IBundleItem
		{
			public SubscriptionHelper Changed { get; }

			private readonly ExtensionsDlcBundleManager manager;
			private DlcBundle bundle;

			BundleDescription IBundleItem.BundleDescription => bundleDescription;
			BundleDescription IInnerItem.BundleDescription => bundleDescription;
			/// <summary>
			/// Present exactly when the underlying bundle reports IsValid.
			/// </summary>
			BundlePresenceState IBundleItem.PresenceState => bundle.IsValid ? BundlePresenceState.AttachedPresent : BundlePresenceState.AttachedMissing;
			BundleUpdatingState IBundleItem.UpdatingState
			{
				get
				{
					// Maps the bundle state to an updating state. Initializing means Checking,
					// Downloading means Downloading, WaitForInstall means Pended and Installing means
					// Applying. Any other state is None.
					if(bundle.State == BundleStateType.Initializing)
					{
						return BundleUpdatingState.Checking;
					}
					if(bundle.State == BundleStateType.Downloading)
					{
						return BundleUpdatingState.Downloading;
					}
					if(bundle.State == BundleStateType.WaitForInstall)
					{
						return BundleUpdatingState.Pended;
					}
					if(bundle.State == BundleStateType.Installing)
					{
						return BundleUpdatingState.Applying;
					}
					return BundleUpdatingState.None;
				}
			}
			/// <summary>
			/// Formats as "(base,branch)". For example, base 3 and branch 1 give "(3,1)".
			/// </summary>
			string IBundleItem.CurrentVersion => $"({bundle.CurrentVersion.BaseVersion},{bundle.CurrentVersion.BranchVersion})";
			string IBundleItem.ActualVersion => $"({bundle.ServerVersion.BaseVersion},{bundle.ServerVersion.BranchVersion})";
			private BundleDescription bundleDescription;

			public DlcBundleItem(BundleDescription bundleDescription, ExtensionsDlcBundleManager manager)
			{
				this.bundleDescription = bundleDescription;
				this.manager = manager;
				Changed = new BasicSubscriptionHelper(nameof(DlcBundleItem));
			}

			/// <summary>
			/// bundle stays null until this runs, which is why EnsureBundle activates each item
			/// right after constructing it. Lightweight bundles install patches synchronously with
			/// Force. Others install asynchronously, WhenDetached. Each bundle is checked every
			/// five minutes.
			/// </summary>
			void IInnerItem.Activate()
			{
				bundle = DlcBundleManager.Instance.GetBundle(new BundleConfig()
				{
					Id = bundleDescription.BundleName,
					BundleCheckPeriod = TimeSpan.FromMinutes(5),
					CheckBuildIn = true,
					ReadWriteLock = manager.readWriteLock,
					InstallPatchesAsync = !bundleDescription.IsLightweight,
					PatchInstallLogic = bundleDescription.IsLightweight ? PatchInstallMethod.Force : PatchInstallMethod.WhenDetached,
					Preoccupation = new StorageToNetworkPreoccupationAdapter(new DlcBundleManagerOccupationReason(bundleDescription.IsCritical)),
				});
				bundle.Changed += OnBundleChanged;
				bundle.Attach(manager.innerAggregateAssetBundle);
			}

			private void OnBundleChanged()
			{
				Changed.Notify();
			}

			/// <summary>
			/// The downloaded byte count is the total multiplied by the Progress fraction,
			/// truncated. For example, 1000 bytes at 0.25 give (250, 1000).
			/// </summary>
			private DownloadProgress GetDownloadProgress()
			{
				var bundleSize = bundle.TotalBytesToDownload;
				return new DownloadProgress((long)(bundleSize * bundle.Progress), bundleSize);
			}

			void IInnerItem.ApplyPending()
			{
				if (bundle.State == BundleStateType.WaitForInstall)
				{
					bundle.InstallPatches();
				}
			}

			IBundleItem IInnerItem.BuildBundleItem()
			{
				return this;
			}

			void IInnerItem.DeactivateImmediately()
			{
				bundle.Detach(manager.innerAggregateAssetBundle);
			}

			void IInnerItem.ForceNetUpdate()
			{
				bundle.RecreateNetworkRequests();
			}

			DownloadProgress IBundleItem.GetDownloadProgress()
			{
				return GetDownloadProgress();
			}

			DownloadProgress IInnerItem.GetDownloadProgress()
			{
				return GetDownloadProgress();
			}


			bool IInnerItem.IsApplying()
			{
				return bundle.State == BundleStateType.Installing;
			}

			bool IInnerItem.IsChecking()
			{
				return bundle.State == BundleStateType.Initializing;
			}

			bool IInnerItem.IsDownloading()
			{
				return bundle.State == BundleStateType.Downloading;
			}

			bool IInnerItem.IsValidating()
			{
				// True for any state other than NeedUpdate, and then only while the bundle has no
				// pipeline error.
				var modified = bundle.State != BundleStateType.NeedUpdate;
			

				return modified && !bundle.HasAnyPipelineError;
			}

			/// <summary>
			/// Only the description changes here. The DlcBundle keeps the config that Activate
			/// built, so IsLightweight-driven install options are not reapplied. Queries such as
			/// IsCritical do see the merged value.
			/// </summary>
			void IInnerItem.Resetup(BundleDescription newBundleDescription)
			{
				if (bundleDescription.BundleName != newBundleDescription.BundleName)
				{
					// Merging is allowed only for the same name. A mismatch throws instead of
					// silently switching bundles.
					throw new InvalidOperationException($"Bundle descriptions bundle names must be identical \"{bundleDescription.BundleName}\" != \"{newBundleDescription.BundleName}\"");
				}

				if (bundleDescription.Equals(newBundleDescription))
				{
					return;
				}
				bundleDescription = BundleDescription.SumLogically(bundleDescription, newBundleDescription);
			}
		}

		/// <summary>
		/// Read through Yuzu from the built-in settings stream in the manager's constructor.
		/// </summary>
		internal class BundleManagerSettings
		{
			[YuzuMember] public string BuildVersionName { get; set; }
			[YuzuMember] public Dictionary<string, BundleVersionInfo> VersionInfo { get; set; }
			[YuzuMember] public List<string> BundleServerUrls { get; } = new List<string>();
		}

		private class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public string ServerUrl { get; set; }

			/// <summary>
			/// MemberwiseClone makes a shallow copy, which copies everything here because the only
			/// member is a string.
			/// </summary>
			public IAsyncStorage2Member Clone() => (LocalStorage)MemberwiseClone();

			public void OnChanged() { }
		}

		/// <summary>
		/// Причина использования хранилища для DLC-патчей
		/// </summary>
		public class DlcBundleManagerOccupationReason : StorageManager.IOccupationReason
		{
			/// <summary>
			/// Флаг о том что DLC бандл критический.
			/// </summary>
			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Причина проходит для критического бандла" + "\n" + "Cause pass for critical bundle")]
			public bool IsCriticalBundle { get; [Obsolete("Yuzu Only")] set; }

			/// <summary>
			/// The Id embeds the flag, so a critical reason has the Id
			/// "DlcBundleManagerOccupationReason.True".
			/// </summary>
			string StorageManager.IOccupationReason.Id => $"DlcBundleManagerOccupationReason.{IsCriticalBundle}";

			[Obsolete("Yuzu Only")]
			public DlcBundleManagerOccupationReason()
			{

			}

			public DlcBundleManagerOccupationReason(bool isCriticalBundle)
			{
				IsCriticalBundle = isCriticalBundle;
			}

			/// <summary>
			/// Equal only to another reason of this type with the same Id and the same critical
			/// flag.
			/// </summary>
			bool StorageManager.IOccupationReason.IsEqualsTo(StorageManager.IOccupationReason another)
			{
				if (!(another is DlcBundleManagerOccupationReason dlcBundleManagerOccupationReason))
				{
					return false;
				}
				return (this as StorageManager.IOccupationReason).Id == another.Id && IsCriticalBundle == dlcBundleManagerOccupationReason.IsCriticalBundle;
			}
		}
	}
}
