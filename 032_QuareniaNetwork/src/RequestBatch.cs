/*
 * Groups network requests that share one execution of a request action and acts as the context the
 * action reports progress and cancellation through. Accruing a request applies cached data at
 * once; Execute then runs the newest live request's action, caches a successful result, and hands
 * it to the requests whose context is unchanged. After each run, repeat strategies can schedule
 * another run after the shortest wait, and every NetworkManager change also triggers a run.
 * Requests are held strongly or weakly according to their ClearMethod and are pruned whenever the
 * collection is walked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quarenia.Network
{
    internal class RequestBatch<TResponse> : IRequestBatch, IRequestActionContext
    {
        protected readonly RequestCollection<TResponse> requestCollection = new RequestCollection<TResponse>();

        /// <summary>
        /// Set while a run is in progress; Execute does nothing while it is set.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Set by a BatchForceUpdate accrual or a repeat strategy and reset at the start of each
        /// run, so a BatchForceUpdate accrued mid-run causes one more run afterwards.
        /// </summary>
        private bool isRepeatRequired;
        /// <summary>
        /// Reflects only the most recently accrued request's cache result.
        /// </summary>
        private bool skipRequestByCache;
        /// <summary>
        /// Cancels a pending repeat wait when a new run is started directly.
        /// </summary>
        private CancellationTokenSource delayCancellationTokenSource;

        private readonly ICachingStrategy cachingStrategy;

        public bool IsActive => isActive;

        public CancellationTokenSource CancellationTokenSource { get; private set; }
        /// <summary>
        /// Write-only fan-out: each value is copied to every live request.
        /// </summary>
        public float Progress { set => requestCollection.Foreach(r => r.ResponseProgress = value); }
        public long AvailableSize { set => requestCollection.Foreach(r => r.ResponseAvailableSize = value); }
        public long TotalSize { set => requestCollection.Foreach(r => r.ResponseTotalSize = value); }

        public RequestBatch(ICachingStrategy cachingStrategy)
        {
            this.cachingStrategy = cachingStrategy;

            // Every network change tries to run the batch, going straight to InternalExecute
            // without Execute's isActive and cache checks.
            NetworkManager.Instance.Changed += _ => InternalExecute();
        }

        /// <summary>
        /// Cached data is applied immediately, so a handler can get a response before any network
        /// call is made.
        /// </summary>
        public NetworkRequest<TResponse> AccrueRequest(RequestParams requestParams, IRequestAction requestAction, IResponseHandler<TResponse> responseHandler)
        {
            var request = new NetworkRequest<TResponse>(requestParams, requestAction, responseHandler, this);
            if (requestParams.BatchingType == BatchingType.BatchForceUpdate)
            {
                isRepeatRequired = true;
            }

            requestCollection.Add(request);
            skipRequestByCache = ApplyCache(request);

            return request;
        }

        /// <summary>
        /// MissingUpdate skips the network only on a cache hit handled without error; CacheOnly
        /// always skips; ForceUpdate delivers the cached data and still sends. A null or empty
        /// universal id disables caching.
        /// </summary>
        private bool ApplyCache(NetworkRequest<TResponse> request)
        {
            var skipRequest = false;
            if (request.RequestParams.CachingType != CachingType.NoCache && !string.IsNullOrEmpty(request.RequestAction.UniversalId))
            {
                var response = cachingStrategy?.FindData(request.RequestParams.ContextProvider?.Invoke(), request.RequestAction.UniversalId);
                if (response != null)
                {
                    request.HandleResponse(response, true);
                    skipRequest |= request.Error == null && request.RequestParams.CachingType == CachingType.MissingUpdate;
                }

                skipRequest |= request.RequestParams.CachingType == CachingType.CacheOnly;
            }

            return skipRequest;
        }

        /// <summary>
        /// The most recently added live request with an action is the one executed.
        /// </summary>
        protected virtual NetworkRequest<TResponse> GetRequestToExecute()
        {
            return requestCollection.GetRequest();
        }

        public void Execute()
        {
            if (!isActive && !skipRequestByCache)
            {
                isActive = true;

                // Stops the previous run's repeat wait so it cannot call Execute again.
                delayCancellationTokenSource?.Cancel();

                InternalExecute();
            }
        }

        private void InternalExecute()
        {
            if (NetworkManager.Instance.NetworkAvailable)
            {
                // The run is started without awaiting it, so the caller returns at once; nothing
                // happens while the network is unavailable.
                ExecuteAsync();
            }
        }

        private async Task ExecuteAsync()
        {
            isRepeatRequired = false;
            isActive = true;

            // A new source for each run is exposed to the action as the context's token source.
            CancellationTokenSource = new CancellationTokenSource();

            requestCollection.Foreach(requestItem =>
            {
                // Snapshots each request's context before the run so it can be compared once the
                // response arrives.
                requestItem.InitialContext = requestItem.RequestParams?.ContextProvider?.Invoke();
            });
            var request = GetRequestToExecute();
            byte[] response = null;
            DateTimeOffset now;
            if (request != null)
            {
                request.ExecutionStartDate = DateTimeOffset.Now;

                INetworkError? responseError;
                try
                {
                    (response, responseError) = await request.RequestAction.PerformRequest(this);
                }
                catch (Exception caughtException)
                {
                    // An exception from the action becomes a final error instead of escaping the
                    // run.
                    responseError = new NetworkExceptionError("Perform network request action error", caughtException, true);
                }

                if (responseError != null)
                {
                    // An error is applied to every request in the batch, not just the executed
                    // one.
                    SetError(responseError);
                }
                else
                {
                    if (request.RequestParams.CachingType != CachingType.NoCache && !string.IsNullOrEmpty(request.RequestAction.UniversalId))
                    {
                        // Stored under the executed request's current context and universal id.
                        cachingStrategy?.PutData(request.RequestParams.ContextProvider?.Invoke(), request.RequestAction.UniversalId, response);
                    }

                    now = DateTimeOffset.Now;
                    requestCollection.Foreach(requestItem =>
                    {
                        requestItem.ExecutionFinishedDate = now;
                        // The executed request always gets the response; any other request gets it
                        // only if its context string still equals the snapshot taken before the
                        // run.
                        if (requestItem == request || requestItem.InitialContext == requestItem.RequestParams?.ContextProvider?.Invoke())
                        {
                            requestItem.HandleResponse(response, false);
                        }
                    });
                }
            }

            isActive = false;

            // A fresh source each run; the previous one is disposed after being replaced.
            var localDelayCancellationTokenSource = new CancellationTokenSource();
            delayCancellationTokenSource?.Dispose();
            delayCancellationTokenSource = localDelayCancellationTokenSource;

            TimeSpan? repeatDelay = null;
            now = DateTimeOffset.Now;
            requestCollection.Foreach(requestItem =>
            {
                if (requestItem.RequestParams.RepeatStrategy == null)
                {
                    return;
                }

                // A request still postponed keeps its remaining wait; the shortest wait across all
                // requests wins, e.g. 5 s and 2 s remaining give a 2 s delay.
                if (requestItem.PostoneUntil > now)
                {
                    var dt = requestItem.PostoneUntil - now;
                    repeatDelay = !repeatDelay.HasValue || repeatDelay.Value > dt ? dt : repeatDelay;
                    isRepeatRequired = true;
                }
                else if (requestItem.RequestParams.RepeatStrategy.NeedToRepeat(requestItem, out var dt))
                {
                    requestItem.PostoneUntil = now + dt;
                    repeatDelay = !repeatDelay.HasValue || repeatDelay.Value > dt ? dt : repeatDelay;
                    isRepeatRequired = true;
                }
            });

            if (isRepeatRequired)
            {
                // No delay, zero or negative seconds, or an out-of-range value skips the wait and
                // repeats at once.
                if (repeatDelay.HasValue && repeatDelay.Value.TotalSeconds > 0 && repeatDelay.Value.TotalSeconds < Int32.MaxValue)
                {
                    try
                    {
                        await Task.Delay(repeatDelay.Value, localDelayCancellationTokenSource.Token);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }

                // If Execute started a new run during the wait, this token was cancelled and this
                // run does not repeat.
                if (!localDelayCancellationTokenSource.IsCancellationRequested)
                {
                    Execute();
                }
            }
        }

        private void SetError(INetworkError error)
        {
            requestCollection.Foreach(r =>
            {
                r.Error = error;
                r.ExecutionFinishedDate = DateTimeOffset.Now;
            });
        }

        /// <summary>
        /// Queue of request containers guarded by a lock on the queue. Foreach rotates every entry
        /// through a buffer, dropping collected and disposed requests and rebuilding each container
        /// on the way.
        /// </summary>
        protected class RequestCollection<T>
        {
            private readonly Queue<IItemContainer<NetworkRequest<T>>> requests = new Queue<IItemContainer<NetworkRequest<T>>>();
            private readonly Queue<IItemContainer<NetworkRequest<T>>> buffer = new Queue<IItemContainer<NetworkRequest<T>>>();

            public void Add(NetworkRequest<T> request)
            {
                lock (requests)
                {
                    requests.Enqueue(GetItemContainer(request));
                }
            }

            /// <summary>
            /// GCAfterComplete holds a request strongly until it is disposed, has a response or has
            /// an error, then weakly; because Foreach rebuilds containers, a request turns weak on
            /// the first walk after it completes.
            /// </summary>
            private IItemContainer<NetworkRequest<T>> GetItemContainer(NetworkRequest<T> request)
            {
                return request.RequestParams.ClearMethod switch
                {
                    ClearMethod.GC => new WeakReferenceContainer<NetworkRequest<T>>(request),
                    ClearMethod.GCAfterComplete => request.IsDisposed || request.IsResponseAvailable || request.Error != null ? new WeakReferenceContainer<NetworkRequest<T>>(request) : new SimpleItemContainer<NetworkRequest<T>>(request),
                    ClearMethod.Manual => new SimpleItemContainer<NetworkRequest<T>>(request),
                    _ => null
                };
            }

            public void Foreach(Action<NetworkRequest<T>> action)
            {
                lock (requests)
                {
                    while (requests.Count > 0)
                    {
                        // Collected weak references and disposed requests are dropped here and not
                        // re-queued.
                        if (requests.Dequeue().TryGetValue(out NetworkRequest<T> item) && !item.IsDisposed)
                        {
                            action?.Invoke(item);
                            buffer.Enqueue(GetItemContainer(item));
                        }
                    }

                    foreach (IItemContainer<NetworkRequest<T>> item in buffer)
                    {
                        requests.Enqueue(item);
                    }
                    buffer.Clear();
                }
            }

            public NetworkRequest<T> GetRequest()
            {
                lock (requests)
                {
                    // LastOrDefault picks the newest entry that is still alive, not disposed and
                    // has an action.
                    var container = requests.LastOrDefault(r => r.TryGetValue(out var request) && !request.IsDisposed && request.RequestAction != null);
                    return container != null && container.TryGetValue(out var result) ? result : null;
                }
            }
        }

        /// <summary>
        /// Strong holder whose value is always reported as present.
        /// </summary>
        private class SimpleItemContainer<T> : IItemContainer<T>
        {
            private readonly T value;

            public SimpleItemContainer(T item)
            {
                value = item;
            }

            public bool TryGetValue(out T item)
            {
                item = value;
                return true;
            }
        }

        /// <summary>
        /// Weak holder that lets a request be garbage-collected once nothing else references it.
        /// </summary>
        private class WeakReferenceContainer<T> : IItemContainer<T> where T : class
        {
            private readonly WeakReference<T> reference;

            public WeakReferenceContainer(T item)
            {
                reference = new WeakReference<T>(item);
            }

            public bool TryGetValue(out T item)
            {
                return reference.TryGetTarget(out item);
            }
        }

        private interface IItemContainer<T>
        {
            public bool TryGetValue(out T item);
        }
    }
}
