/*
 * Holds the single active bundle manager and the types it works with. Instance lazily creates and
 * initializes a basic manager with no updates host if none was set, and Reactivate swaps managers
 * by deinitializing the old one before initializing the new one. A persisted flag can lock usage
 * to the basic manager, in which case Reactivate installs or keeps a basic manager instead of the
 * one passed in.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.BundleManager
{
	/// <summary>
	/// Manages the application resource bundles with the built-in updating system.
	/// </summary>
	public static class AssetBundleManager
	{
		/// <summary>
		/// Current manager; set either by the lazy getter or by Reactivate.
		/// </summary>
		private static IManager instance;

		public static IManager Instance
		{
			get
			{
				// The first read creates a basic manager with a null updates host, so callers
				// never see an unset instance.
				if (instance == null)
				{
					instance = new BasicAssetBundleManager(null);
					instance.Initialize();
				}

				return instance;
			}
		}

		/// <summary>
		/// The lock flag lives in local storage, so it persists across runs until unlocked.
		/// </summary>
		public static bool IsBasicManagerUsageLocked()
		{
			return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().BasicManagerUsageLocked;
		}

		public static void LockBasicManagerUsage()
		{
			AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) => { storage.BasicManagerUsageLocked = true; }, true);
		}

		public static void UnlockBasicManagerUsage()
		{
			AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) => { storage.BasicManagerUsageLocked = false; }, true);
		}

		/// <summary>
		/// With the lock set, an already active basic manager is kept untouched, and any other
		/// manager is replaced by a new basic manager built on defaultUpdatesHost, ignoring the
		/// passed manager.
		/// </summary>
		public static void Reactivate(IManager manager, Node defaultUpdatesHost)
		{
			if (IsBasicManagerUsageLocked())
			{
				if (instance is BasicAssetBundleManager)
				{
					return;
				}

				manager = new BasicAssetBundleManager(defaultUpdatesHost);
			}

			// The old manager is deinitialized before the new one is initialized, so two managers
			// are never active at once.
			instance?.Deinitialize();

			instance = manager;
			instance.Initialize();
		}

		public readonly struct BundleDescription
		{
			public readonly string BundleName;
			public readonly bool IsLightweight;
			public readonly bool IsCritical;

			public BundleDescription(string bundleName, bool isLightweight, bool isCritical)
			{
				BundleName = bundleName;
				IsLightweight = isLightweight;
				IsCritical = isCritical;
			}

			/// <summary>
			/// Merges two descriptions of the same bundle: lightweight only if both are, critical
			/// if either is; for example (lightweight, not critical) with (not lightweight,
			/// critical) gives (not lightweight, critical). Names that differ throw.
			/// </summary>
			public static BundleDescription SumLogically(BundleDescription v1, BundleDescription v2)
			{
				if (v1.BundleName != v2.BundleName)
				{
					throw new InvalidOperationException("BundleDescription.BundleName must be identical to summarize them");
				}

				return new BundleDescription(v1.BundleName, v1.IsLightweight && v2.IsLightweight, v1.IsCritical || v2.IsCritical);
			}
		}

		public class CurrentBundleChangedArg
		{
			public readonly string FileName;

			public CurrentBundleChangedArg(string fileName)
			{
				FileName = fileName;
			}
		}

		private class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool BasicManagerUsageLocked;

			public void OnChanged()
			{
			}

			/// <summary>
			/// A memberwise copy is enough because the only field is a bool.
			/// </summary>
			public IAsyncStorage2Member Clone()
			{
				return (LocalStorage)MemberwiseClone();
			}
		}

		public enum BundlePresenceState
		{
			Unattached,
			AttachedMissing,
			AttachedPresent,
		}

		public enum BundleUpdatingState
		{
			None,
			Checking,
			Downloading,
			Pended,
			Applying,
		}

		/// <summary>
		/// Same members as the per-bundle updating state, describing all attached bundles together.
		/// </summary>
		public enum BundleCompoundUpdatingState
		{
			None,
			Checking,
			Downloading,
			Pended,
			Applying,
		}

		public interface IBundleItem
		{
			BundleDescription BundleDescription { get; }

			BundlePresenceState PresenceState { get; }

			BundleUpdatingState UpdatingState { get; }

			DownloadProgress GetDownloadProgress();

			string CurrentVersion { get; }

			string ActualVersion { get; }
		}

		public interface IBundlesAttachmentProvider
		{
			SubscriptionHelper Changed { get; }

			IEnumerable<BundleDescription> EnumerateBundles();
		}

		public interface IManager
		{
			event Action<IEnumerable<CurrentBundleChangedArg>> CurrentAssetBundleChanged;

			SubscriptionHelper<string> BundleChanged { get; }

			LockHelper<IBundlesAttachmentProvider> AttachmentProviders { get; }

			void Initialize();

			void Deinitialize();

			void EnterReading();

			void ExitReading();

			void EnsureAssetBundleForCurrentThread();

			void AttachBundle(BundleDescription assetBundleDescription);

			void DetachBundle(string bundleId);

			IEnumerable<IBundleItem> EnumerateAttachedBundles();

			IBundleItem GetBundleItem(string bundleName);

			void ApplyPending();

			bool HasCriticalInvalid();

			bool HasValidating();

			bool HasDownloadings();

			bool HasChecking();

			bool HasApplyings();

			BundleCompoundUpdatingState GetCompoundUpdatingState();

			DownloadProgress GetAllBundlesDownloadProgress();
		}
	}
}
