/*
 * Loads and caches scene nodes and other assets through two background caching helpers: one holds
 * shared instances, the other serves Mutable requests by cloning the shared instance, so a Mutable
 * request gets a copy rather than the shared object. Public Subscribe, Get and Invalidate pick the
 * helper by CachePolicy, and each first calls TryInitialize, which hooks bundle-change
 * invalidation once. Loading runs inside the bundle manager's reading section and, depending on
 * PreloadAssetsType, builds animators or queues asset preloads. A fill-state helper watches both
 * caches and an external lock to publish HasActivePreloadings through ManagerChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Exception = System.Exception;
using Cyvinix.Core1.Common.BundleManager;

namespace Cyvinix.Core1.Common.Assets
{
	public class AssetsManager
	{
		public static readonly AssetsManager Instance = new AssetsManager();

		/// <summary>
		/// Value-type snapshot of every LoadingDescriptor argument; ToLoadingDescriptorConfig and
		/// the matching constructor convert between the two without dropping any field.
		/// </summary>
		public readonly struct LoadingDescriptorConfig
		{
			public readonly string Path;
			public readonly CachePolicy CachePolicy;
			public readonly PreloadAssetsType PreloadAssets;
			public readonly Func<object> Factory;
			public readonly Func<LoadingDescriptor, object> Deserializer;
			public readonly bool IgnoreExternals;
			public readonly bool ReportBrokenAsset;

			public LoadingDescriptorConfig(string path, CachePolicy cachePolicy, PreloadAssetsType preloadAssets, Func<object> factory = null, Func<LoadingDescriptor, object> deserializer = null, bool ignoreExternals = false, bool reportBrokenAsset = true)
			{
				Path = path;
				CachePolicy = cachePolicy;
				PreloadAssets = preloadAssets;
				Factory = factory;
				Deserializer = deserializer;
				IgnoreExternals = ignoreExternals;
				ReportBrokenAsset = reportBrokenAsset;
			}

			public static readonly EqualityComparer<LoadingDescriptorConfig> Comparer = EqualityComparer<LoadingDescriptorConfig>.Default;
		}

		public class LoadingDescriptor : BackgroundCachingHelper.IConfigurableKey
		{
			public readonly string Path;
			public readonly string InvariantPath;
			public readonly CachePolicy CachePolicy;
			public readonly Func<object> Factory;
			public readonly Func<LoadingDescriptor, object> Deserializer;
			public readonly PreloadAssetsType PreloadAssets;
			public readonly bool IgnoreExternals;
			public readonly bool ReportBrokenAsset;
			/// <summary>
			/// Mutable and WeakSingleton keys are reported to the caching helper as weakly
			/// storable; the same two policies switch Equals and GetHashCode to reference identity.
			/// </summary>
			bool BackgroundCachingHelper.IConfigurableKey.WeaklyStorable => CachePolicy == CachePolicy.WeakSingleton || CachePolicy == CachePolicy.Mutable;

			public LoadingDescriptor(string path, CachePolicy cachePolicy, PreloadAssetsType preloadAssets, Func<object> factory = null, Func<LoadingDescriptor, object> deserializer = null, bool ignoreExternals = false, bool reportBrokenAsset = true)
			{
				Path = path;
				// Equality and bundle-change invalidation both compare InvariantPath, so path
				// spellings that ToInvariantPath maps to the same string hit the same entry.
				InvariantPath = path.ToInvariantPath();
				CachePolicy = cachePolicy;
				PreloadAssets = preloadAssets;
				Factory = factory;
				Deserializer = deserializer;
				IgnoreExternals = ignoreExternals;
				ReportBrokenAsset = reportBrokenAsset;
			}

			public LoadingDescriptor(LoadingDescriptorConfig config) : this(config.Path, config.CachePolicy, config.PreloadAssets, config.Factory, config.Deserializer, config.IgnoreExternals, config.ReportBrokenAsset)
			{

			}

			public LoadingDescriptorConfig ToLoadingDescriptorConfig()
			{
				return new LoadingDescriptorConfig(Path, CachePolicy, PreloadAssets, Factory, Deserializer, IgnoreExternals, ReportBrokenAsset);
			}

			/// <summary>
			/// Mutable and WeakSingleton descriptors equal only themselves, so every new instance
			/// is a separate cache entry. Other policies match on invariant path, policy,
			/// IgnoreExternals and delegate equality; PreloadAssets and ReportBrokenAsset are
			/// ignored, so two requests differing only there share one entry.
			/// </summary>
			private bool Equals(LoadingDescriptor other)
			{
				if (CachePolicy == CachePolicy.WeakSingleton || CachePolicy == CachePolicy.Mutable)
				{
					return ReferenceEquals(this, other);
				}
				return InvariantPath == other.InvariantPath
					   && CachePolicy == other.CachePolicy
					   && IgnoreExternals == other.IgnoreExternals
					   && Equals(Factory, other.Factory)
					   && Equals(Deserializer, other.Deserializer);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj))
					return false;
				if (obj.GetType() != GetType())
					return false;
				return Equals((LoadingDescriptor)obj);
			}

			/// <summary>
			/// Hashes the same fields Equals compares, using multiply-by-397 and XOR in unchecked
			/// arithmetic so overflow wraps; reference-compared policies fall back to the identity
			/// hash, keeping hash and equality consistent.
			/// </summary>
			public override int GetHashCode()
			{
				if (CachePolicy == CachePolicy.WeakSingleton || CachePolicy == CachePolicy.Mutable)
				{
					return base.GetHashCode();
				}
				unchecked
				{
					var hashCode = (InvariantPath != null ? InvariantPath.GetHashCode() : 0);
					// Example: a null path gives 0, then with Immutable (value 1) hashCode becomes
					// 0 * 397 ^ 1 = 1 before the delegate terms.
					hashCode = (hashCode * 397) ^ (int)CachePolicy;
					hashCode = (hashCode * 397) ^ (Factory != null ? Factory.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ (Deserializer != null ? Deserializer.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ IgnoreExternals.GetHashCode();
					return hashCode;
				}
			}

			public override string ToString()
			{
				return "LoadingDescriptor:\n" +
					   $"Path:{Path},\n" +
					   $"CachePolicy:{CachePolicy},\n" +
					   $"PreloadAssets:{PreloadAssets},\n" +
					   $"IgnoreExternals:{IgnoreExternals}";
			}
		}

		/// <summary>
		/// Mutable requests go to the cloning cache and receive copies; the other three are served
		/// from the shared cache. Declaration order fixes the numeric values mixed into
		/// GetHashCode.
		/// </summary>
		public enum CachePolicy
		{
			Mutable,
			Immutable,
			WeakSingleton,
			Singleton,
		}

		/// <summary>
		/// Always builds animators and queues asset preloads on any thread; OnlyInBackground does
		/// so only when loading runs off the main thread; None skips both.
		/// </summary>
		public enum PreloadAssetsType
		{
			None,
			Always,
			OnlyInBackground,
		}

		public event Action<(string, Exception)> BrokenAssetRequested;
		public event Action<(TimeSpan, bool)> AssetFromBundleLoaded;

		public readonly SubscriptionHelper ManagerChanged;
		/// <summary>
		/// Set only inside the fill-state callback, which also raises ManagerChanged when it
		/// changes.
		/// </summary>
		public bool HasActivePreloadings { get; private set; }
		public readonly LockHelper HasActivePreloadingsLock;
		
		private readonly BackgroundCachingHelper<LoadingDescriptor, object> sharedCachingHelper;
		private readonly BackgroundCachingHelper<LoadingDescriptor, object> clonedCachingHelper;
		private readonly FillStateHelper activePreloadingsFillsStateHelper;
		
		private bool initialized;
		private ISubscription bundleSubscription;

		private AssetsManager()
		{
			ManagerChanged = new BasicSubscriptionHelper(nameof(AssetsManager));
			// Recomputes whether either cache or the external lock has work pending and notifies
			// ManagerChanged only when the value flips, so repeated change signals without a real
			// change do not reach subscribers.
			activePreloadingsFillsStateHelper = new FillStateHelper(false, true, false, animated =>
			{
				var hasAsyncActiveLoadings =
					sharedCachingHelper.HasActivePreloadings()
						|| clonedCachingHelper.HasActivePreloadings()
						|| HasActivePreloadingsLock.IsLocked();
				if (HasActivePreloadings != hasAsyncActiveLoadings)
				{
					HasActivePreloadings = hasAsyncActiveLoadings;
					ManagerChanged.Notify();
				}
			});
			
			// Both helpers receive the one clock returned by the partial hook.
			Func<DateTimeOffset> dateTimeProvider = null;
			GetDateTimeProviderPartial(ref dateTimeProvider);
			// The shared cache loads directly with LoadSharedNode and has no preloading processor;
			// only this helper forwards AssetFromBundleLoaded timings.
			sharedCachingHelper = new BackgroundCachingHelper<LoadingDescriptor, object>(
				preloadingProcessor: null,
				LoadSharedNode,
				postActionExtractor: ExtractPostAction,
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree,
				ApplicationExtensions.ProcessMainThreadActionsQueue,
				(tuple =>
				{
					// Broken or missing assets are logged and raised through BrokenAssetRequested
					// only when the descriptor asks for reporting.
					var (descriptor, exception) = tuple;
					if (descriptor.ReportBrokenAsset)
					{
						Log.Instance.Warning($"Absent or Broken AssetNode {descriptor.Path}" + "\n" + exception);
						BrokenAssetRequested?.Invoke((descriptor.Path, exception));
					}
				}),
				activePreloadingsFillsStateHelper.ModelChangedForSubscription,
				IsCacheAllowed(),
				dateTimeProvider: dateTimeProvider,
				data => AssetFromBundleLoaded?.Invoke(data)
					);
			// The cloning cache preloads by subscribing to the shared entry and loads by cloning
			// it, so each Mutable load reuses the shared instance instead of deserializing again.
			clonedCachingHelper = new BackgroundCachingHelper<LoadingDescriptor, object>(
				LoadClonedNodePreloading,
				LoadClonedNode,
				postActionExtractor: ExtractPostAction,
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree,
				ApplicationExtensions.ProcessMainThreadActionsQueue,
				(tuple =>
				{
					var (descriptor, exception) = tuple;
					if (descriptor.ReportBrokenAsset)
					{
						Log.Instance.Warning($"Absent or Broken AssetNode {descriptor.Path}" + "\n" + exception);
						BrokenAssetRequested?.Invoke((descriptor.Path, exception));
					}
				}),
				activePreloadingsFillsStateHelper.ModelChangedForSubscription,
				IsCacheAllowed(),
				dateTimeProvider: dateTimeProvider
					);
			// Both callbacks the lock receives rerun the fill-state check, so taking or releasing
			// it updates HasActivePreloadings.
			HasActivePreloadingsLock = new LockHelper(activePreloadingsFillsStateHelper.ModelChangedForSubscription, activePreloadingsFillsStateHelper.ModelChangedForSubscription);
			CtorPartial();
			// Started last because its callback reads both helpers and the lock, which must
			// already be assigned.
			activePreloadingsFillsStateHelper.Start();
		}
		
		/// <summary>
		/// Runs InitializePartial once, on the first public Subscribe, Get, Invalidate or
		/// InvalidateAll call rather than in the constructor.
		/// </summary>
		private void TryInitialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			InitializePartial();
		}

		private object LoadSharedNode(LoadingDescriptor descriptor)
		{
			// Binds the bundle for this thread before entering the reading section; the finally
			// block exits the section even when loading throws.
			EnsureCurrentBundlePartial();
			EnterReadingPartial();
			try
			{
				if (descriptor.Deserializer == null)
				{
					// Without a deserializer the asset is loaded as a Node, optionally into a node
					// produced by Factory, which must therefore return a Node or null; animators
					// are then prepared according to PreloadAssets.
					var node = Node.Load<Node>(descriptor.Path, (Node) descriptor.Factory?.Invoke(), descriptor.IgnoreExternals);
					ProcessLoadedNode(node, descriptor);
					return node;
				}
				return descriptor.Deserializer(descriptor);
			}
			finally
			{
				ExitReadingPartial();
			}
		}

		private void LoadClonedNodePreloading(ref ISubscription subscription, LoadingDescriptor descriptor, Action onDone)
		{
			// Mapping to an Immutable, non-preloading descriptor makes all Mutable requests with
			// the same path, factory, deserializer and externals share one shared-cache entry.
			var sharedDescriptor = new LoadingDescriptor(descriptor.Path, CachePolicy.Immutable, PreloadAssetsType.None, descriptor.Factory, descriptor.Deserializer, descriptor.IgnoreExternals);
			EnsureCurrentBundlePartial();
			ISubscription localSubscription = null;
			// The new subscription comes back through the callback and is captured locally so the
			// change handler can drop it; onDone fires only once the shared entry reports Loaded,
			// and the handler then unsubscribes.
			sharedCachingHelper.Subscribe(ref subscription, newSubscription => localSubscription = newSubscription, sharedDescriptor,
				_ =>
				{
					var (state, _, _) = sharedCachingHelper.Get<object>(sharedDescriptor, false);
					if (state != BackgroundCachingHelper.DataState.Loaded)
					{
						return;
					}
					onDone();
					localSubscription?.Unsubscribe();
				});
		}

		private object LoadClonedNode(LoadingDescriptor descriptor)
		{
			var sharedDescriptor = new LoadingDescriptor(descriptor.Path, CachePolicy.Immutable, PreloadAssetsType.None, descriptor.Factory, descriptor.Deserializer, descriptor.IgnoreExternals);
			EnsureCurrentBundlePartial();
			object obj;
			// On the main thread the shared value is fetched synchronously in place.
			if (Application.IsMain(Application.CurrentThread))
			{
				var (_, sharedValue, _) = sharedCachingHelper.Get<object>(sharedDescriptor, true);
				obj = sharedValue;
			}
			else
			{
				// Off the main thread the shared lookup is queued to the main thread and this
				// thread spins with Thread.Yield until it completes. The value is written before
				// the flag with volatile writes, so once the flag reads true, the value read after
				// it is the one stored.
				var expectedNodeSet = false;
				object expectedObj = null;
				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
				{
					Volatile.Write(ref expectedObj, sharedCachingHelper.Get<object>(sharedDescriptor, true).Item2);
					Volatile.Write(ref expectedNodeSet, true);
				});
				while (!Volatile.Read(ref expectedNodeSet))
				{
					Thread.Yield();
				}
				obj = Volatile.Read(ref expectedObj);
			}
			// A missing or broken shared asset yields null for the clone as well.
			if (obj == null)
			{
				return null;
			}
			if (obj is Node node)
			{
				Node result;
				// Cloning holds a lock on the shared instance, so concurrent clones of one asset
				// run one at a time; preparation then runs on the private copy with the caller's
				// PreloadAssets, since the shared descriptor used None.
				lock (obj)
				{
					result = node.Clone();
				}
				ProcessLoadedNode(result, descriptor);
				return result;
			}
			lock (obj)
			{
				// Non-Node assets are copied with Cloner under the same lock.
				return Cloner.Clone(obj);
			}
		}

		/// <summary>
		/// Returns the action handed to the caching helper to run after loading; null means nothing
		/// to do, which covers null data, non-Node data and preload settings that do not apply on
		/// this thread.
		/// </summary>
		private Action ExtractPostAction(object data, LoadingDescriptor descriptor)
		{
			if (data == null)
			{
				return null;
			}
			if (data is Node node)
			{
				Action postAction = null;
				// && binds tighter than ||, so this reads as Always, or OnlyInBackground while off
				// the main thread.
				if (descriptor.PreloadAssets == PreloadAssetsType.Always || descriptor.PreloadAssets == PreloadAssetsType.OnlyInBackground && !Application.IsMain(Application.CurrentThread))
				{
					// The preload list is obtained here on the loading thread; the returned action
					// runs every entry inside the reading section, skipping null entries.
					var postActions = node.EnumeratePreloadAssetsThreadSafe();
					postAction = () =>
					{
						EnterReadingPartial();
						try
						{
							foreach (var action in postActions)
							{
								action?.Invoke();
							}
						}
						finally
						{
							ExitReadingPartial();
						}
					};
				}
				return postAction;
			}
			return null;
		}

		/// <summary>
		/// Walks the node and all descendants and builds effective animators for each non-legacy
		/// animation whose animators are not already valid. Skipped for None, and for
		/// OnlyInBackground on the main thread.
		/// </summary>
		private static void ProcessLoadedNode(Node node, LoadingDescriptor descriptor)
		{
			if (descriptor.PreloadAssets == PreloadAssetsType.None)
			{
				return;
			}
			if (descriptor.PreloadAssets == PreloadAssetsType.OnlyInBackground && Application.IsMain(Application.CurrentThread))
			{
				return;
			}
			foreach (var innerNode in node.SelfAndDescendants)
			{
				foreach (var animation in innerNode.Animations)
				{
					if (!animation.IsLegacy && !animation.AnimationEngine.AreEffectiveAnimatorsValid(animation))
					{
						animation.AnimationEngine.BuildEffectiveAnimators(animation);
					}
				}
			}
		}

		public void Subscribe(ref ISubscription subscription, LoadingDescriptor loadingDescriptor, Action<LoadingDescriptor> onChanged = null, bool forceLoad = false)
		{
			TryInitialize();
			if (forceLoad)
			{
				// forceLoad drops the cached entry first, so the subscription starts from an
				// invalidated entry.
				Invalidate(loadingDescriptor);
			}
			if (loadingDescriptor.CachePolicy == CachePolicy.Mutable)
			{
				clonedCachingHelper.Subscribe(ref subscription, null, loadingDescriptor, onChanged);
				return;
			}
			sharedCachingHelper.Subscribe(ref subscription, null, loadingDescriptor, onChanged);
		}

		public AssetHolder<T> Get<T>(LoadingDescriptor loadingDescriptor, bool syncLoadAllowed, bool forceLoad = false) where T : class
		{
			TryInitialize();
			// Only sync-allowed calls are timed; ElapsedMilliseconds counts whole milliseconds, so
			// a 1.9 ms load reads 1 and is not logged, while a 2 ms load is.
			Stopwatch sw = null;
			if (syncLoadAllowed)
			{
				sw = new Stopwatch();
				sw.Start();
			}
			if (forceLoad)
			{
				Invalidate(loadingDescriptor);
			}
			AssetHolder<T> result;
			if (loadingDescriptor.CachePolicy == CachePolicy.Mutable)
			{
				var (state, value, version) = clonedCachingHelper.Get<T>(loadingDescriptor, syncLoadAllowed);
				result = new AssetHolder<T>(state, value, version);
			}
			else
			{
				var (state, value, version) = sharedCachingHelper.Get<T>(loadingDescriptor, syncLoadAllowed);
				result = new AssetHolder<T>(state, value, version);
			}
			if (sw != null)
			{
				sw.Stop();
				if (sw.ElapsedMilliseconds > 1)
				{
					Log.Instance.Info($"Asset loading in Main Thread ({sw.ElapsedMilliseconds} ms) '{loadingDescriptor.Path}'");
				}
			}
			return result;
		}
		
		/// <summary>
		/// Synchronous shortcut that defaults to Mutable, so by default the caller receives its own
		/// clone; each call builds a new descriptor, which under Mutable is a new cache key by
		/// reference.
		/// </summary>
		public AssetHolder<T> GetSimpleSync<T>(string path, PreloadAssetsType preloadAssets = PreloadAssetsType.None, CachePolicy cachePolicy = CachePolicy.Mutable, Func<T> factory = null, bool ignoreExternals = false, bool forceLoad = false) where T : Node
		{
			return Get<T>(new LoadingDescriptor(path, cachePolicy, preloadAssets, factory, ignoreExternals: ignoreExternals), true, forceLoad);
		}

		public void InvalidateAll()
		{
			TryInitialize();
			sharedCachingHelper.InvalidateAll();
			clonedCachingHelper.InvalidateAll();
		}
		
		public void Invalidate(LoadingDescriptor loadingDescriptor)
		{
			TryInitialize();
			// The shared cache holds Mutable assets under an Immutable copy of the descriptor, as
			// LoadClonedNode builds it, so the policy is mapped the same way here for the entry to
			// match; PreloadAssets differs, but Equals ignores it.
			sharedCachingHelper.Invalidate(new LoadingDescriptor(loadingDescriptor.Path, loadingDescriptor.CachePolicy == CachePolicy.Mutable ? CachePolicy.Immutable : loadingDescriptor.CachePolicy, loadingDescriptor.PreloadAssets, loadingDescriptor.Factory, loadingDescriptor.Deserializer, loadingDescriptor.IgnoreExternals));
			if (loadingDescriptor.CachePolicy == CachePolicy.Mutable)
			{
				// The cloned entry matches only this exact descriptor instance, because Mutable
				// descriptors compare by reference.
				clonedCachingHelper.Invalidate(loadingDescriptor);
			}
		}

		/// <summary>
		/// Lazy sequence: shared cache first, then cloning cache, each read only when enumerated.
		/// </summary>
		public IEnumerable<TimeSpan> EnumerateBackgroundQueueLifeTimes()
		{
			yield return sharedCachingHelper.GetBackgroundQueueLifeTime();
			yield return clonedCachingHelper.GetBackgroundQueueLifeTime();
		}

		public IEnumerable<LoadingDescriptor> EnumerateActiveBackgroundLoadings()
		{
			foreach (var descriptor in sharedCachingHelper.EnumerateActiveBackgroundLoadings())
			{
				yield return descriptor;
			}
			foreach (var descriptor in clonedCachingHelper.EnumerateActiveBackgroundLoadings())
			{
				yield return descriptor;
			}
		}

		private void CleanupOnLowMemory()
		{
			sharedCachingHelper.CleanupOnLowMemory();
			clonedCachingHelper.CleanupOnLowMemory();
		}

		private bool IsCacheAllowed()
		{
			return true;
		}

		private void CtorPartial()
		{
			// Low-memory events from the native environment trim both caches.
			NativeEnvironment.Instance.LowMemoryRisen += CleanupOnLowMemory;
		}

		private void InitializePartial()
		{
			// A null path list from the bundle manager clears both caches entirely; otherwise
			// paths are normalized like InvariantPath and only descriptors with a matching path
			// are invalidated.
			AssetBundleManager.Instance.BundleChanged.Subscribe(ref bundleSubscription, null, changedPaths =>
			{
				if (changedPaths == null)
				{
					sharedCachingHelper.InvalidateAll();
					clonedCachingHelper.InvalidateAll();
				}
				else
				{
					var hashedPaths = new HashSet<string>(changedPaths.Select(path => path.ToInvariantPath()));
					sharedCachingHelper.Invalidate(descriptor => hashedPaths.Contains(descriptor.InvariantPath));
					clonedCachingHelper.Invalidate(descriptor => hashedPaths.Contains(descriptor.InvariantPath));
				}
			});
		}

		private void EnsureCurrentBundlePartial()
		{
			AssetBundleManager.Instance.EnsureAssetBundleForCurrentThread();
		}

		private void EnterReadingPartial()
		{
			AssetBundleManager.Instance.EnterReading();
		}

		private void ExitReadingPartial()
		{
			AssetBundleManager.Instance.ExitReading();
		}

		private void GetDateTimeProviderPartial(ref Func<DateTimeOffset> provider)
		{
			provider = () => TimeManager.Instance.Now;
		}
	}
}
