/*
 * Caches data loaded per key; it loads the data on a background thread that works through a
 * first-in-first-out queue, or on the calling thread when asked. Subscriptions made through the
 * internal subscription helper drive loading: a newly subscribed key is queued, optionally after a
 * preloading step. When the last subscription ends, the key's result moves from the subscribed
 * cache into a strong or weak unsubscribed cache. One lock guards the caches and the set of
 * subscribed keys; another guards the load queue and the keys now in flight. Each result gets a
 * version from a counter shared by all instantiations, and a loaded entry reports PreLoaded until
 * its post action has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Utils
{
    public class BackgroundCachingHelper
	{
        /// <summary>
        /// Lives on the non-generic base, so every instantiation shares it; LoadDataSynchronous
        /// takes values with Interlocked.Increment, so the first load gets 1 and a Get that finds
        /// nothing reports version 0.
        /// </summary>
        protected static volatile int VersionCounter = 0;

		/// <summary>
		/// Undefined means nothing is cached and no one is subscribed; Loading means a subscribed
		/// key is not yet cached; PreLoaded means data is cached but its post action is still
		/// pending; Loaded means the post action ran or there was none.
		/// </summary>
		public enum DataState
		{
			Undefined = 0,
			Loading = 1,
			PreLoaded,
			Loaded,
        }

		/// <summary>
		/// Keys that return true for WeaklyStorable keep their unsubscribed results in a
		/// ConditionalWeakTable rather than the strong dictionary, so an entry lasts only as long
		/// as its key object.
		/// </summary>
		public interface IConfigurableKey
		{
			bool WeaklyStorable { get; }
		}
    }

	public class BackgroundCachingHelper<TKey, TData> : BackgroundCachingHelper
		where TKey : class
		where TData : class
	{
		/// <summary>
		/// The implementation may store a handle in subscription, which is unsubscribed if the
		/// preloading is declined; calling onDone lets the real load be queued.
		/// </summary>
		public delegate void PreloadingProcessorDelegate(ref ISubscription subscription, TKey key, Action onDone);

		private readonly PreloadingProcessorDelegate preloadingProcessor;
		private readonly Func<TKey, TData> processor;
		/// <summary>
		/// Asked only for non-null data; while the returned action is pending, the entry is
		/// reported as PreLoaded.
		/// </summary>
		private readonly Func<TData, TKey, Action> postActionExtractor;
		private readonly Action<Action> invokeOnMainThread;
		private readonly Action onMainThreadLoop;
		private readonly Action<(TKey Key, Exception exception)> brokenDataRequested;
		private readonly Action<(TimeSpan Lifetime, bool isBackground)> onLoaded;
		private readonly Action onActivePreloadingsChanged;
		/// <summary>
		/// When false, results for keys with no subscribers are not kept, so those keys load again
		/// next time.
		/// </summary>
		private readonly bool unsubscribedCacheAllowed;
		private readonly Func<DateTimeOffset> dateTimeProvider;

		private readonly SubscriptionHelper<TKey> mainSubscriptionHelper;
		private readonly HashSet<TKey> activeSubscriptions;
		/// <summary>
		/// Each entry holds the handle that the preloading processor filled in; removing the entry
		/// is what marks that preloading as declined.
		/// </summary>
		private readonly Dictionary<TKey, ValueHolderClass<ISubscription>> activePreloadings;
		private readonly Dictionary<TKey, CachedData> subscribedCache;
		private readonly Dictionary<TKey, CachedData> unsubscribedCache;
		/// <summary>
		/// Replaced rather than cleared when invalidated.
		/// </summary>
		private ConditionalWeakTable<TKey, CachedData> weakUnsubscribedCache;
		/// <summary>
		/// Guards loadingKeys, activeKey, activePostloadingKey and the writes to loadingsBeginTime.
		/// </summary>
		private readonly object loadingSequenceLockObject = new object();
		/// <summary>
		/// Guards the three caches and activeSubscriptions.
		/// </summary>
		private readonly object cacheLockObject = new object();
		private DateTimeOffset? loadingsBeginTime;
		private readonly List<TKey> loadingKeys;
		/// <summary>
		/// The key the worker is loading now; it is cleared when the key moves to
		/// activePostloadingKey for its post action.
		/// </summary>
		private volatile TKey activeKey;
		private volatile TKey activePostloadingKey;
		private readonly Stopwatch loadingStopwatch = new Stopwatch();

		public BackgroundCachingHelper(
			PreloadingProcessorDelegate preloadingProcessor,
			Func<TKey, TData> processor,
			Func<TData, TKey, Action> postActionExtractor,
			Action<Action> invokeOnMainThread,
			Action onMainThreadLoop,
			Action<(TKey Key, Exception Exception)> brokenDataRequested,
			Action onActivePreloadingsChanged,
			bool unsubscribedCacheAllowed,
			Func<DateTimeOffset> dateTimeProvider,
			Action<(TimeSpan Lifetime, bool isBackground)> onLoaded = null)
		{
			this.preloadingProcessor = preloadingProcessor;
			this.processor = processor;
			this.postActionExtractor = postActionExtractor;
			this.invokeOnMainThread = invokeOnMainThread;
			this.brokenDataRequested = brokenDataRequested;
			this.unsubscribedCacheAllowed = unsubscribedCacheAllowed;
			this.onLoaded = onLoaded;
			this.onActivePreloadingsChanged = onActivePreloadingsChanged;
			this.dateTimeProvider = dateTimeProvider;
			this.onMainThreadLoop = onMainThreadLoop;

			// The hooks only forward: on subscribe, OnSubscribed runs and the new callback is
			// called with the key at once; on unsubscribe, OnUnsubscribed runs; Notify calls the
			// stored callback with the key.
			mainSubscriptionHelper = new UniversalSubscriptionHelper<TKey, Action<TKey>, Action<IEnumerable<TKey>>>(
				"AssetsManager",
				50,
				(out Action<TKey> result, TKey key, Action<TKey> changed) =>
				{
					result = changed;
					OnSubscribed(key);
					changed?.Invoke(key);
				},
				(key, action) =>
				{
					OnUnsubscribed(key);
				},
				(key, action) => action?.Invoke(key),
				static (out Action<IEnumerable<TKey>> result, Action<IEnumerable<TKey>> changed) =>
				{
					result = changed;
					changed?.Invoke(null);
				},
				null,
				(keys, action) => action?.Invoke(keys));

			activeSubscriptions = new HashSet<TKey>();
			subscribedCache = new Dictionary<TKey, CachedData>();
			weakUnsubscribedCache = new ConditionalWeakTable<TKey, CachedData>();
			unsubscribedCache = new Dictionary<TKey, CachedData>();
			activePreloadings = new Dictionary<TKey, ValueHolderClass<ISubscription>>();
			loadingKeys = new List<TKey>();
		}

		public void Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, TKey key, Action<TKey> onChanged)
		{
			mainSubscriptionHelper.Subscribe(ref subscription, onAssignSubscription, key, onChanged);
		}

		/// <summary>
		/// True while the worker has a key queued, loading or in its post action, or while any
		/// preloading step is pending.
		/// </summary>
		public bool HasActivePreloadings()
		{
			lock (loadingSequenceLockObject)
			{
				return
					activeKey != null ||
					loadingKeys.Count > 0 ||
					activePostloadingKey != null ||
					activePreloadings.Count > 0;
			}
		}

		/// <summary>
		/// Checks the subscribed cache first, then whichever unsubscribed cache fits the key, and
		/// drops entries whose weakly held data was collected; cached data of a type other than T
		/// is returned as null.
		/// </summary>
		public (DataState State, T Data, int Version) Get<T>(TKey key, bool syncLoadAllowed)
			where T : class, TData
		{
			CachedData cachedData;
			lock (cacheLockObject)
			{
				if (subscribedCache.TryGetValue(key, out cachedData))
				{
					if (cachedData.TryRestore())
					{
						return (cachedData.PreloadingAction == null ? DataState.Loaded : DataState.PreLoaded, cachedData.HardData as T, cachedData.Version);
					}
					subscribedCache.Remove(key);
				}

				if ((key as IConfigurableKey) is { WeaklyStorable: true })
				{
					if (weakUnsubscribedCache.TryGetValue(key, out cachedData))
					{
						if (cachedData.TryRestore())
						{
							return (cachedData.PreloadingAction == null ? DataState.Loaded : DataState.PreLoaded, cachedData.HardData as T, cachedData.Version);
						}
						weakUnsubscribedCache.Remove(key);
					}
				}
				else if (unsubscribedCache.TryGetValue(key, out cachedData))
				{
					if (cachedData.TryRestore())
					{
						return (cachedData.PreloadingAction == null ? DataState.Loaded : DataState.PreLoaded, cachedData.HardData as T, cachedData.Version);
					}
					unsubscribedCache.Remove(key);
				}

				// Without a synchronous load, the call returns Loading for subscribed keys and
				// Undefined otherwise, both with version 0.
				if (!syncLoadAllowed)
				{
					return (activeSubscriptions.Contains(key) ? DataState.Loading : default, null, 0);
				}
			}

			// A synchronous load replaces the preloading step, and a key that is only queued is
			// taken off the queue so the worker won't load it again.
			DeclinePreloading(key);
			bool activeKeyIsOurs;
			lock (loadingSequenceLockObject)
			{
				if (activeKey != null && activeKey.Equals(key))
				{
					activeKeyIsOurs = true;
				}
				else
				{
					activeKeyIsOurs = false;
					loadingKeys.Remove(key);
				}
			}

			if (onLoaded != null)
			{
				loadingStopwatch.Restart();
			}

			// The worker is loading this very key. A temporary subscription makes its result land
			// in subscribedCache, and the loop polls for that result instead of loading the key
			// twice.
			if (activeKeyIsOurs)
			{
				ISubscription subscription = null;
				Subscribe(ref subscription, null, key, null);
				while (true)
				{
					lock (cacheLockObject)
					{
						if (subscribedCache.TryGetValue(key, out cachedData) && cachedData.TryRestore() && cachedData.PreloadingAction == null)
						{
							break;
						}
					}
					onMainThreadLoop?.Invoke();
					Thread.Yield();
				}
				subscription.Unsubscribe();
				// The wait ends only once the background thread has run the post action for this
				// result.
			}
			else
			{
				// Loaded on the calling thread, so the post action also runs here and the result
				// is returned as Loaded.
				cachedData = LoadDataSynchronous(key);
				cachedData.ConsumePreloadingAction();
			}

			if (onLoaded != null)
			{
				loadingStopwatch.Stop();
				onLoaded?.Invoke((loadingStopwatch.Elapsed, false));
			}

			return (cachedData.PreloadingAction == null ? DataState.Loaded : DataState.PreLoaded, cachedData.HardData as T, cachedData.Version);
		}

		/// <summary>
		/// HardData is the strong reference; weakData keeps a way back to the data after Invalidate
		/// has dropped that reference.
		/// </summary>
		private class CachedData
		{
			public Action PreloadingAction { get; private set; }
			public readonly int Version;
			public TData HardData;
			private readonly WeakReference<TData> weakData;
			private bool invalid;

			public CachedData(TData data, int version, Action preloadingAction)
			{
				HardData = data;
				Version = version;
				PreloadingAction = preloadingAction;
				weakData = data == null ? null : new WeakReference<TData>(data);
				invalid = false;
			}

			/// <summary>
			/// A valid entry succeeds at once. An invalidated entry whose data was null, as after a
			/// failed load, is restored as null. Any other invalidated entry succeeds only if its
			/// weak target is still alive, and a false result tells the caller to drop the entry.
			/// </summary>
			public bool TryRestore()
			{
				if (!invalid)
				{
					return true;
				}

				if (weakData == null)
				{
					HardData = null;
					invalid = false;
					return true;
				}

				if (weakData.TryGetTarget(out HardData))
				{
					invalid = false;
					return true;
				}

				return false;
			}

			/// <summary>
			/// Also drops any pending post action, so a restored entry reports Loaded.
			/// </summary>
			public void Invalidate()
			{
				PreloadingAction = null;
				HardData = null;
				invalid = true;
			}

			/// <summary>
			/// Clearing the action after running it switches the entry from PreLoaded to Loaded.
			/// </summary>
			public void ConsumePreloadingAction()
			{
				PreloadingAction?.Invoke();
				PreloadingAction = null;
			}
		}

		private void OnSubscribed(TKey key)
		{
			TryQueueLoading(true, false, key, false);
		}

		private bool DeclinePreloading(TKey key)
		{
			// Returns whether a preloading was pending; once the entry is removed, that
			// preloading's onDone callback sees false and stops.
			if (!activePreloadings.TryGetValue(key, out var preloading))
			{
				return false;
			}
			activePreloadings.Remove(key);
			preloading.Value?.Unsubscribe();
			return true;
		}

		/// <summary>
		/// addToActive registers a new subscriber, so a repeat subscription returns at once.
		/// isAfterReloading skips the preloading step. force suppresses the early notification and
		/// lets a key be queued even while it is the one loading. Cached results are reused by
		/// moving unsubscribed entries back into subscribedCache.
		/// </summary>
		private void TryQueueLoading(bool addToActive, bool isAfterReloading, TKey key, bool force)
		{
			lock (cacheLockObject)
			{
				if (addToActive)
				{
					if (!activeSubscriptions.Add(key))
					{
						return;
					}
				}

				if (subscribedCache.ContainsKey(key))
				{
					return;
				}

				if ((key as IConfigurableKey) is { WeaklyStorable: true })
				{
					if (weakUnsubscribedCache.TryGetValue(key, out var cachedData))
					{
						weakUnsubscribedCache.Remove(key);
						subscribedCache[key] = cachedData;
						return;
					}
				}
				else if (unsubscribedCache.TryGetValue(key, out var cachedData))
				{
					unsubscribedCache.Remove(key);
					// A strong entry is revived only if its data survived CleanupOnLowMemory;
					// otherwise the key goes on to a new load.
					if (cachedData.TryRestore())
					{
						subscribedCache[key] = cachedData;
						return;
					}
				}
			}

			if (preloadingProcessor == null || isAfterReloading)
			{
				QueueLoading(key, !force, !force);
				return;
			}

			if (activePreloadings.ContainsKey(key))
			{
				return;
			}

			// Registered before the processor is called, so an onDone callback finds and removes
			// it, even one made during that call.
			var preloadingHolder = new ValueHolderClass<ISubscription>(null);
			activePreloadings[key] = preloadingHolder;

			if (!force)
			{
				mainSubscriptionHelper.Notify(key);
			}

			preloadingProcessor(
				ref preloadingHolder.Value,
				key,
				() =>
				{
					// False means Get or OnUnsubscribed has already declined this preloading.
					if (!DeclinePreloading(key))
					{
						return;
					}

					lock (cacheLockObject)
					{
						if (!activeSubscriptions.Contains(key))
						{
							return;
						}
					}

					// On this second pass the preloading step is skipped and the real load is
					// queued with force.
					TryQueueLoading(false, true, key, true);
				});
		}

		/// <summary>
		/// Queues the key and starts a worker thread only if none is running; with accordActiveKey
		/// false, a key that is loading now can be queued again.
		/// </summary>
		private void QueueLoading(TKey key, bool accordActiveKey, bool notify)
		{
			try
			{
				lock (loadingSequenceLockObject)
				{
					if (
						loadingKeys.Contains(key) ||
						accordActiveKey && key.Equals(activeKey))
					{
						return;
					}

					loadingKeys.Add(key);

					// A worker is active and will reach this key. The worker's exit check runs
					// under the same lock, so a queued key is never left without a worker.
					if (loadingKeys.Count > 1 ||
						activeKey != null ||
						activePostloadingKey != null)
					{
						return;
					}

					loadingsBeginTime = dateTimeProvider?.Invoke();
				}
			}
			finally
			{
				// Runs on every path, including for duplicates, so observers can recheck
				// HasActivePreloadings.
				onActivePreloadingsChanged?.Invoke();
			}

			if (notify)
			{
				mainSubscriptionHelper.Notify(key);
			}

			new Thread(
				_ =>
				{
					// Each pass clears the in-flight keys and takes the oldest queued key; the
					// worker exits when the queue is empty.
					while (true)
					{
						TKey loadingKey;

						lock (loadingSequenceLockObject)
						{
							activePostloadingKey = default;
							activeKey = default;
							if (loadingKeys.Count <= 0)
							{
								loadingsBeginTime = null;
								break;
							}
							activeKey = loadingKeys[0];
							loadingKeys.RemoveAt(0);
							loadingKey = activeKey;
						}

						if (onActivePreloadingsChanged != null)
						{
							invokeOnMainThread(onActivePreloadingsChanged);
						}

						Stopwatch stopwatch = null;
						if (onLoaded != null)
						{
							stopwatch = new Stopwatch();
							stopwatch.Start();
						}

						var cachedData = LoadDataSynchronous(loadingKey);

						// The key moves to activePostloadingKey so that HasActivePreloadings stays
						// true and the key stays listed while its post action runs on this worker
						// thread.
						if (cachedData.PreloadingAction != null)
						{
							lock (loadingSequenceLockObject)
							{
								activePostloadingKey = loadingKey;
								activeKey = default;
							}
							cachedData.ConsumePreloadingAction();
							// Notified again because the entry has changed from PreLoaded to
							// Loaded.
							invokeOnMainThread(() => mainSubscriptionHelper.Notify(loadingKey));
						}

						if (onLoaded != null)
						{
							if (stopwatch != null)
							{
								stopwatch.Stop();
								var stopwatchElapsed = stopwatch.Elapsed;
								invokeOnMainThread(() => onLoaded((stopwatchElapsed, true)));
							}
						}
					}

					if (onActivePreloadingsChanged != null)
					{
						invokeOnMainThread(onActivePreloadingsChanged);
					}
				})
			{
				IsBackground = true
			}.Start();
		}

		/// <summary>
		/// Only the last unsubscription acts: it declines the preloading, releases the key and, if
		/// allowed, moves its result into an unsubscribed cache.
		/// </summary>
		private void OnUnsubscribed(TKey key)
		{
			if (mainSubscriptionHelper.HasSubscription(key))
			{
				return;
			}

			DeclinePreloading(key);

			lock (cacheLockObject)
			{
				activeSubscriptions.Remove(key);
				if (subscribedCache.TryGetValue(key, out var loadedData))
				{
					subscribedCache.Remove(key);
					if (unsubscribedCacheAllowed)
					{
						if ((key as IConfigurableKey) is { WeaklyStorable: true })
						{
							// ConditionalWeakTable.Add throws for a key that is already present,
							// hence the Remove first.
							weakUnsubscribedCache.Remove(key);
							weakUnsubscribedCache.Add(key, loadedData);
						}
						else
						{
							unsubscribedCache[key] = loadedData;
						}
					}
				}
			}

			bool needNotify;
			lock (loadingSequenceLockObject)
			{
				// A key still in the queue is dropped; a key already loading is not stopped.
				needNotify = loadingKeys.Remove(key);
			}

			if (needNotify)
			{
				onActivePreloadingsChanged?.Invoke();
				mainSubscriptionHelper.Notify(key);
			}
		}

		/// <summary>
		/// If the processor throws, the error is reported on the main thread and null data is
		/// cached, so the key is not retried until invalidated. The result goes to subscribedCache
		/// for a subscribed key, otherwise to an unsubscribed cache if allowed, otherwise nowhere.
		/// </summary>
		private CachedData LoadDataSynchronous(TKey key)
		{
			TData data;
			try
			{
				data = processor(key);
			}
			catch (Exception error)
			{
				invokeOnMainThread(() => brokenDataRequested?.Invoke((key, error)));
				data = null;
			}

			var version = Interlocked.Increment(ref VersionCounter);

			var cachedData = new CachedData(data, version, data == null ? null : postActionExtractor?.Invoke(data, key));

			lock (cacheLockObject)
			{
				if (activeSubscriptions.Contains(key))
				{
					if ((key as IConfigurableKey) is { WeaklyStorable: true })
					{
						weakUnsubscribedCache.Remove(key);
					}
					else
					{
						unsubscribedCache.Remove(key);
					}
					subscribedCache[key] = cachedData;
				}
				else if (unsubscribedCacheAllowed)
				{
					if ((key as IConfigurableKey) is { WeaklyStorable: true })
					{
						weakUnsubscribedCache.Remove(key);
						weakUnsubscribedCache.Add(key, cachedData);
					}
					else
					{
						unsubscribedCache[key] = cachedData;
					}
				}
			}

			invokeOnMainThread(() => mainSubscriptionHelper.Notify(key));

			return cachedData;
		}

		public TimeSpan GetBackgroundQueueLifeTime()
		{
			// Read once so the null check and the subtraction see the same value; it is null when
			// the worker is idle or when no dateTimeProvider was given.
			var time = loadingsBeginTime;
			if (time == null)
			{
				return TimeSpan.Zero;
			}
			return dateTimeProvider() - time.Value;
		}

		public IEnumerable<TKey> EnumerateActiveBackgroundLoadings()
		{
			TKey[] loadings = null;
			lock (loadingSequenceLockObject)
			{
				if (activeKey != null ||
					loadingKeys.Count > 0 ||
					activePostloadingKey != null)
				{
					// The snapshot lists the post-action key, then the loading key, then the
					// queue; for example, loading K with queue [B, C] gives [K, B, C].
					loadings = new TKey[loadingKeys.Count + (activeKey == null ? 0 : 1) + (activePostloadingKey == null ? 0 : 1)];
					var i = 0;
					if (activePostloadingKey != null)
					{
						loadings[i++] = activePostloadingKey;
					}
					if (activeKey != null)
					{
						loadings[i++] = activeKey;
					}
					foreach (var loadingKey in loadingKeys)
					{
						loadings[i++] = loadingKey;
					}
				}
			}

			return loadings ?? Enumerable.Empty<TKey>();
		}

		/// <summary>
		/// Only unsubscribed data is released. Strong entries keep a weak reference, so they can
		/// still be revived if not yet collected, and the weak table is dropped whole; subscribed
		/// entries stay.
		/// </summary>
		public void CleanupOnLowMemory()
		{
			lock (cacheLockObject)
			{
				foreach (var data in unsubscribedCache.Values)
				{
					data.Invalidate();
				}

				weakUnsubscribedCache = new ConditionalWeakTable<TKey, CachedData>();
			}
		}

		/// <summary>
		/// Keys that had subscribed data are queued again with force on the main thread. Their
		/// subscriptions remain registered, so the new results go into subscribedCache.
		/// </summary>
		public void InvalidateAll()
		{
			List<TKey> reloadList;
			lock (cacheLockObject)
			{
				unsubscribedCache.Clear();
				weakUnsubscribedCache = new ConditionalWeakTable<TKey, CachedData>();
				reloadList = new List<TKey>(subscribedCache.Keys);
				subscribedCache.Clear();
			}

			invokeOnMainThread(
				() =>
				{
					foreach (var key in reloadList)
					{
						TryQueueLoading(false, false, key, true);
					}
				});
		}

		/// <summary>
		/// Unsubscribed data is simply dropped; a key is reloaded only if it had subscribed data.
		/// </summary>
		public void Invalidate(TKey key)
		{
			lock (cacheLockObject)
			{
				if ((key as IConfigurableKey) is { WeaklyStorable: true })
				{
					weakUnsubscribedCache.Remove(key);
				}
				else
				{
					unsubscribedCache.Remove(key);
				}

				if (!subscribedCache.Remove(key))
				{
					return;
				}
			}

			invokeOnMainThread(() => TryQueueLoading(false, false, key, true));
		}

		/// <summary>
		/// The predicate runs under cacheLockObject over subscribed and strong unsubscribed keys,
		/// while the weak table is dropped whatever the predicate says. Keys are collected first
		/// because a Dictionary can't be changed while it is being enumerated.
		/// </summary>
		public void Invalidate(Func<TKey, bool> predicate)
		{
			var removeSubscribedKeys = new List<TKey>();

			lock (cacheLockObject)
			{
				foreach (var key in subscribedCache.Keys)
				{
					if (predicate(key))
					{
						removeSubscribedKeys.Add(key);
					}
				}

				var removeUnsubscribedKeys = new List<TKey>();
				foreach (var key in unsubscribedCache.Keys)
				{
					if (predicate(key))
					{
						removeUnsubscribedKeys.Add(key);
					}
				}

				weakUnsubscribedCache = new ConditionalWeakTable<TKey, CachedData>();
				foreach (var key in removeUnsubscribedKeys)
				{
					unsubscribedCache.Remove(key);
				}

				foreach (var key in removeSubscribedKeys)
				{
					subscribedCache.Remove(key);
				}
			}

			if (removeSubscribedKeys.Count == 0)
			{
				return;
			}

			invokeOnMainThread(
				() =>
				{
					foreach (var key in removeSubscribedKeys)
					{
						TryQueueLoading(false, false, key, true);
					}
				});
		}
	}
}
