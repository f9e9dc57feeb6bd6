/*
 * Tracks network status and groups requests into batches keyed by the request action's
 * UniversalId. Initialize must run once before Instance is used; it creates the manager and raises
 * Initialized. The constructor starts a loop that polls the connection checker every second and
 * updates Status, which raises Changed only when the value differs. ExecuteRequest finds or
 * creates a batch, adds a request to it and executes the batch, and returns the request so callers
 * can follow its state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quarenia.Network
{
	public class NetworkManager
	{
		public static event Action Initialized;

		/// <summary>
		/// Key under which this module is registered with QuareniaInitializer.
		/// </summary>
		public static object QuareniaInitializerTag => typeof(NetworkManager);
		public static NetworkManager Instance { get; private set; }

		private readonly INetworkConnectionChecker checker;
		private readonly ICachingStrategy cachingStrategy;

		private Task checkStatusTask;
		
		private NetworkStatus status;

		public NetworkStatus Status
		{
			get
			{
				// If the polling loop has not produced a value yet, the first read checks
				// synchronously, so Changed can fire on the reading thread.
				if (status == NetworkStatus.Undefined)
					Status = checker.GetIsNetworkAvailable()
						? NetworkStatus.Available
						: NetworkStatus.Unavailable;

				return status;
			}
			private set
			{
				// Changed fires only on a real transition, so the once-per-second poll does not
				// notify subscribers repeatedly.
				if (status != value) {
					status = value;
					Changed?.Invoke(this);
				}
			}
		}

		public bool NetworkAvailable => Status == NetworkStatus.Available;

		public NetworkConnectionType ConnectionType => checker.GetConnectionType();

		public event Action<NetworkManager> Changed;

		public INetworkEnvironment NetworkEnvironment { get; }

		public NetworkManager(INetworkEnvironment networkEnvironment, INetworkConnectionChecker connectionChecker, ICachingStrategy cachingStrategy)
		{
			NetworkEnvironment = networkEnvironment;
			checker = connectionChecker;
			this.cachingStrategy = cachingStrategy;
			// The polling loop has no exit condition, so once started it runs for the rest of the
			// process.
			checkStatusTask = UpdateNetworkStatusAsync();
		}

		/// <summary>
		/// Requests with the same UniversalId share one batch here, whatever their response type.
		/// </summary>
		private readonly Dictionary<string, IRequestBatch> batchesMap = new Dictionary<string, IRequestBatch>();

		public NetworkRequest<TResponse> ExecuteRequest<TResponse>(IRequestAction requestAction, IResponseHandler<TResponse> responseHandler, RequestParams requestParams)
		{
			RequestBatch<TResponse> batch = GetBatch<TResponse>(requestAction, requestParams);
			NetworkRequest<TResponse> result = batch.AccrueRequest(requestParams, requestAction, responseHandler);
			// The batch is executed every time a request is added, including when the request
			// joins an existing batch.
			batch.Execute();
			return result;
		}

		private RequestBatch<TResponse> GetBatch<TResponse>(IRequestAction requestAction, RequestParams requestParams)
		{
			// NoBatch batches are not stored in the map, so they are never shared with other
			// requests.
			if (requestParams.BatchingType == BatchingType.NoBatch)
				return new RequestBatch<TResponse>(cachingStrategy);
				
			string tag = requestAction.UniversalId;
			if (!batchesMap.TryGetValue(requestAction.UniversalId, out IRequestBatch batch)) {
				batch = new RequestBatch<TResponse>(cachingStrategy);
				batchesMap[tag] = batch;
			}
			
			// A stored batch is typed by the TResponse of the request that created it, so a
			// request with the same id but another response type gets null from this cast.
			return batch as RequestBatch<TResponse>;
		}

		private async Task UpdateNetworkStatusAsync()
		{
			while (true) {
				await Task.Delay(1000);
				// The check runs on the thread pool so that a slow query does not block the
				// caller; Status is then set after the await resumes.
				bool connected = await Task.Run(checker.GetIsNetworkAvailable);
				Status = connected ? NetworkStatus.Available : NetworkStatus.Unavailable;
			}
		}
		
		public static void Initialize(INetworkEnvironment networkEnvironment, INetworkConnectionChecker connectionChecker, ICachingStrategy cachingStrategy)
		{
			// A second call throws instead of replacing the instance, so all requests keep using
			// one manager.
			if (Instance != null) throw new InvalidOperationException("NetworkManager already activated");

			Instance = new NetworkManager(networkEnvironment, connectionChecker, cachingStrategy);

			// Raised after Instance is assigned, so handlers can already read it.
			Initialized?.Invoke();
		}
	}
}
