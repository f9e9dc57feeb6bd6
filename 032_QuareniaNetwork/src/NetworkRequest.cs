/*
 * Tracks one request's state: response, progress, sizes, error and timing. A Changed event is
 * raised on each state change. HandleResponse checks that the context captured at creation still
 * matches, runs the response handler, and stores either the value or the error. Setting an error
 * also notifies the manager's network environment, so NetworkManager.Initialize must have run
 * first. Repeat re-executes the parent batch, and Dispose only marks the request as disposed.
 */
using System;
using System.Text;

namespace Quarenia.Network
{
	public class NetworkRequest<TResponse> : INetworkRequest, IDisposable
	{
		private readonly IRequestBatch parentBatch;

		private TResponse response;
		private float progress;
		private long totalSize;
		private long availableSize;

		private INetworkError error;
		
		private Action<NetworkRequest<TResponse>> changed;

		private IResponseHandler<TResponse> ResponseHandler { get; }

		public RequestParams RequestParams { get; }
		public IRequestAction RequestAction { get; }
		
		public TResponse Response
		{
			get => response;
			private set
			{
				response = value;
				IsResponseAvailable = true;
				// Any assignment, even of the same value, marks the response available and raises
				// Changed.
				changed?.Invoke(this);
			}
		}

		public float ResponseProgress {
			get => progress;
			set {
				if (progress != value) {
					progress = value;
					changed?.Invoke(this);
				}
			}
		}
		public long ResponseTotalSize {
			get => totalSize;
			set {
				if (totalSize != value) {
					totalSize = value;
					changed?.Invoke(this);
				}
			}
		}
		public long ResponseAvailableSize {
			get => availableSize;
			set {
				if (availableSize != value) {
					availableSize = value;
					changed?.Invoke(this);
				}
			}
		}

		public INetworkError Error {
			get => error;
			set {
				if (error != value) {
					error = value;
					// A terminal error discards an earlier response, for example one served from
					// cache, so Response returns the default and ToString reports it unavailable.
					if (error.IsTerminal) {
						response = default;
						IsResponseAvailable = false;
					}
					// Reads the singleton directly, so NetworkManager.Initialize must already have
					// run.
					NetworkManager.Instance.NetworkEnvironment.OnError(this);
					changed?.Invoke(this);
				}
			}
		}

		public DateTimeOffset CreationDate { get; } = DateTimeOffset.Now;
		
		public DateTimeOffset ExecutionStartDate { get; set; } = DateTimeOffset.Now;
		public DateTimeOffset ExecutionFinishedDate { get; set; } = DateTimeOffset.Now;
		
		public DateTimeOffset PostoneUntil { get; set; } = DateTimeOffset.MinValue;
		public bool IsResponseAvailable { get; set; }
		public bool IsResponseByCache { get; set; }
		public bool IsResponseUpdating { get; set; }
		public bool IsDisposed { get; private set; }

		public string InitialContext { get; set; }

		/// <summary>
		/// Active means still waiting: no response, no error and not disposed.
		/// </summary>
		public bool IsActive => !IsResponseAvailable && !IsDisposed && Error == null;

		public bool IsCompeteSuccessful => IsResponseAvailable && Error == null && !IsDisposed;

		public event Action<NetworkRequest<TResponse>> Changed
		{
			add {
				this.changed += value;
				// A new subscriber is called at once with the current state, so it need not read
				// the request separately.
				value.Invoke(this);
			}
			remove {
				this.changed -= value;
			}
		}
		
		public NetworkRequest(RequestParams requestParams, IRequestAction requestAction,
			IResponseHandler<TResponse> responseHandler, IRequestBatch parentBatch)
		{
			this.parentBatch = parentBatch;
			ResponseHandler = responseHandler;
			RequestParams = requestParams;
			RequestAction = requestAction;

			// Captured once; HandleResponse compares it with a fresh call to detect a context
			// change while the request was in flight.
			InitialContext = RequestParams.ContextProvider?.Invoke();
		}
		
		public void Repeat()
		{
			// Null-conditional, so Repeat does nothing for a request without a batch.
			parentBatch?.Execute();
		}

		public void Dispose()
		{
			IsDisposed = true;
		}

		public void HandleResponse(byte[] rawData, bool fromCache)
		{
			// The field is cleared directly, bypassing the setter, so the reset raises no OnError
			// or Changed, and a repeat of the previous error object still counts as a new value.
			error = null;
			IsResponseByCache = false;
			// If the provider returned "A" at creation and returns "B" now, the response is
			// dropped with a terminal ContextChangedError; with no provider both sides are null
			// and the check passes.
			if (this.InitialContext != RequestParams?.ContextProvider?.Invoke()) {
				Error = new ContextChangedError();
				return;
			}

			try {
				// A handler can report failure either by returning an error or by throwing, and
				// both cases end up in Error.
				var (value, error) = ResponseHandler.HandleResponse(rawData);
				if (error != null) {
					Error = error;
				}
				else {
					// Set before Response, so Changed subscribers see the correct source flag.
					IsResponseByCache = fromCache;
					Response = value;
				}
			}
			catch (Exception e) {
				Error = new NetworkExceptionError("Response handling error", e);
			}
		}

		/// <summary>
		/// Both final and terminal, so until-success retries stop and any stored response is
		/// cleared.
		/// </summary>
		public class ContextChangedError : CommonNetworkError
		{
			public ContextChangedError() : base("Request context changed", true, true)
			{ }
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine($"Request params:\n{RequestParams}");
			builder.AppendLine($"Request action:\n{RequestAction}");
			if (IsResponseAvailable) {
				builder.AppendLine(IsResponseByCache
					? $"Response from cache:\n{Response}"
					: $"Response:\n{Response}");
			}
			else {
				builder.AppendLine("Response is not available");
			}

			return builder.ToString();
		}
	}
}
