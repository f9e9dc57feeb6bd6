/*
 * Tracks file occupation requests on the main thread and opens their files on a background thread,
 * moving each request through InProgress, Available, Closing and Closed. OccupyFile queues an
 * ActiveRequest and sets isProcessingRequired through FillStateHelper, whose callback
 * OnFillStateInner snapshots pending requests and tries to occupy each on a new thread. Back on
 * the main thread, it updates their states, reports failures, and listens for native space changes
 * while any pending request lacks space. An optional registered processor can adjust reported
 * space and take over occupation. Its Changed event, space changes and released streams all set
 * the same flag to request another pass.
 */
namespace Cyvinix.Core1.Common.StorageManagement
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using Cyvinix.Core1.Common.Extensions;
	using Cyvinix.Core1.Common.Native;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Exception = System.Exception;

	public class StorageManager
	{
		public enum RequestState
		{
			InProgress,
			Available,
			Closing,
			Closed,
		}

		public interface INativeEnvironment
		{
			ulong FreeSpaceBytes { get; }
			ulong TotalSpaceBytes { get; }
			SubscriptionHelper SpaceChanged { get; }

			void Initialize();
			bool TryOccupyFileSync(string path, long size, long initialPosition, out FileStream fileStream);
		}

		public interface IFileRequest
		{
			long SpaceRequiredBytes { get; }
			IOccupationReason Reason { get; }

			RequestState State { get; }

			FileStream Stream { get; }

			bool IsFree();
			void Free();
		}

		public interface IRequestsProcessor
		{
			SubscriptionHelper Changed { get; }

			void ProcessFreeSpace(ref ulong amount);
			void ProcessTotalSpace(ref ulong amount);

			/// <summary>
			/// Returning null leaves the file to the native environment, false fails the attempt,
			/// and true succeeds with the out stream.
			/// </summary>
			bool? TryOccupyFileSync(string path, long size, out FileStream fileStream);
		}

		public interface IOccupationReason
		{
			string Id { get; }

			bool IsEqualsTo(IOccupationReason another);
		}

		public static readonly StorageManager Instance = new StorageManager();

		private readonly INativeEnvironment nativeEnvironment;
		private readonly FillStateHelper fillStateHelper;
		private readonly List<ActiveRequest> inProgressRequests = new List<ActiveRequest>();

		private IRequestsProcessor requestsProcessor;
		/// <summary>
		/// isProcessingActive blocks a second concurrent pass. isProcessingRequired, if set during
		/// a pass, stays true so a later OnFillStateInner call serves it.
		/// </summary>
		private bool isProcessingActive;
		private bool isProcessingRequired;

		private ISubscription spaceSubscription;
		private ISubscription processorSubscription;

		public event Action<IFileRequest> OccupationFailed;

		public ulong FreeSpaceBytes => GetFreeSpace();

		public ulong TotalSpaceBytes => GetTotalSpace();

		private StorageManager()
		{
			nativeEnvironment = NativeEnvironment.Instance.CreateStorageManagerNativeEnvironment();
			fillStateHelper = new FillStateHelper(true, true, false, OnFillStateInner);
			nativeEnvironment.Initialize();
		}

		public void RegRequestsProcessor(IRequestsProcessor requestsProcessor)
		{
			if (this.requestsProcessor != null)
			{
				// Only one processor can be registered, and it cannot be replaced.
				throw new Exception("requestsProcessor already registered");
			}

			this.requestsProcessor = requestsProcessor;
			this.requestsProcessor.Changed.Subscribe(ref processorSubscription, null, () => fillStateHelper.SetField(ref isProcessingRequired, true));
		}

		public void OccupyFile(
			string path,
			long sizeBytes,
			long initialPosition,
			IOccupationReason reason,
			ref IFileRequest request,
			Action<IFileRequest> onChanged)
		{
			ApplicationExtensions.AssertMainThread();

			// A request variable can be reused only after its old request reaches Closed; an
			// InProgress, Available or Closing request throws.
			if (request != null && !request.IsFree())
			{
				throw new Exception("request must be null or free");
			}

			ActiveRequest newRequest = new ActiveRequest(this, path, sizeBytes, initialPosition, reason, onChanged);
			inProgressRequests.Add(newRequest);
			request = newRequest;

			fillStateHelper.SetField(ref isProcessingRequired, true);

			if (onChanged != null)
			{
				// The first notification arrives immediately, while the request is still
				// InProgress and before any file attempt.
				onChanged.Invoke(newRequest);
			}
		}

		private ulong GetFreeSpace()
		{
			// The processor gets the native figure by reference, and its adjusted value is what
			// callers see; without a processor the native figure is returned.
			ulong consumedAmount = nativeEnvironment.FreeSpaceBytes;
			requestsProcessor?.ProcessFreeSpace(ref consumedAmount);
			return consumedAmount;
		}

		private ulong GetTotalSpace()
		{
			ulong consumedAmount = nativeEnvironment.TotalSpaceBytes;
			requestsProcessor?.ProcessTotalSpace(ref consumedAmount);
			return consumedAmount;
		}

		private void OnFillStateInner(bool animated)
		{
			ApplicationExtensions.AssertMainThread();

			if (isProcessingActive || !isProcessingRequired)
			{
				return;
			}

			isProcessingRequired = false;
			isProcessingActive = true;

			// The background thread works only on this snapshot, never on inProgressRequests,
			// which the main thread changes; requests added later wait for the next pass.
			List<ActiveRequest> toProcessRequests = new List<ActiveRequest>(inProgressRequests);

			new Thread(_ =>
			{
				foreach (ActiveRequest request in toProcessRequests)
				{
					request.TryOccupyInBackground();
				}

				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
				{
					foreach (ActiveRequest request in toProcessRequests)
					{
						request.TryNotify();
					}

					// All pending requests are checked, not just this pass's snapshot. While any
					// is InProgress after a failed attempt, native space changes trigger new
					// passes, and the subscription is dropped once none remains.
					if (inProgressRequests.Any(request => request.IsNotEnoughSpace()))
					{
						if (spaceSubscription == null)
						{
							nativeEnvironment.SpaceChanged.Subscribe(
								ref spaceSubscription,
								null,
								() => fillStateHelper.SetField(ref isProcessingRequired, true));
						}
					}
					else
					{
						spaceSubscription?.Unsubscribe();
						spaceSubscription = null;
					}

					isProcessingActive = false;
					fillStateHelper.ModelChanged();
				});
			})
			{
				// A background thread does not keep the process alive.
				IsBackground = true,
			}.Start();
		}

		private class ActiveRequest : IFileRequest
		{
			/// <summary>
			/// Dispose is raised by Free, and Disposed is raised once a pool thread has finished
			/// closing the stream.
			/// </summary>
			private enum StateFrag
			{
				Dispose,
				Disposed,
			}

			private readonly StorageManager manager;

			private readonly string path;
			private readonly long sizeBytes;
			private readonly long initialPosition;
			private readonly IOccupationReason reason;

			private readonly Action<IFileRequest> onChanged;
			private readonly StateHelper<RequestState, StateFrag> stateHelper;

			/// <summary>
			/// Both fields are written by the background pass and read on the main thread.
			/// </summary>
			private volatile FileStream fileStream;

			private volatile bool isLastOccupationTryFailed;
			/// <summary>
			/// Never reset, so OccupationFailed fires at most once per request however many passes
			/// fail.
			/// </summary>
			private bool isFailedOccupationTryReported;

			RequestState IFileRequest.State
			{
				get
				{
					// Processing first applies pending flags and a newly arrived stream, so the
					// state returned is current.
					stateHelper.ProcessState();
					return stateHelper.Value;
				}
			}

			FileStream IFileRequest.Stream => fileStream;

			long IFileRequest.SpaceRequiredBytes => sizeBytes;

			IOccupationReason IFileRequest.Reason => reason;

			public ActiveRequest(
				StorageManager manager,
				string path,
				long sizeBytes,
				long initialPosition,
				IOccupationReason reason,
				Action<IFileRequest> onChanged)
			{
				this.manager = manager;

				this.path = path;
				this.sizeBytes = sizeBytes;
				this.initialPosition = initialPosition;
				this.reason = reason;
				this.onChanged = onChanged;

				stateHelper = new StateHelper<RequestState, StateFrag>(RequestState.InProgress, OnProcessState, OnStateChanged);
			}

			public void TryOccupyInBackground()
			{
				FileStream newFileStream = null;

				// Without a processor the result is null, and the native environment is tried
				// instead.
				bool? processorResult = manager.requestsProcessor?.TryOccupyFileSync(path, sizeBytes, out newFileStream);
				if (processorResult == null)
				{
					if (!manager.nativeEnvironment.TryOccupyFileSync(path, sizeBytes, initialPosition, out newFileStream))
					{
						isLastOccupationTryFailed = true;
						return;
					}
				}
				else if (!processorResult.Value)
				{
					isLastOccupationTryFailed = true;
					return;
				}

				// Only the first stream is kept; any other stream opened for this request is
				// closed.
				if (Interlocked.CompareExchange(ref fileStream, newFileStream, null) != null)
				{
					newFileStream.Close();
				}
			}

			public void TryNotify()
			{
				stateHelper.ProcessState();

				if (stateHelper.Value == RequestState.InProgress && isLastOccupationTryFailed && !isFailedOccupationTryReported)
				{
					isFailedOccupationTryReported = true;
					manager.OccupationFailed?.Invoke(this);
				}
			}

			public bool IsNotEnoughSpace()
			{
				return stateHelper.Value == RequestState.InProgress && isLastOccupationTryFailed;
			}

			private void OnStateChanged(RequestState newState, RequestState oldState)
			{
				// Leaving InProgress removes the request from the pending list, which only the
				// main thread may change.
				if (oldState == RequestState.InProgress)
				{
					if (!Application.IsMain(Application.CurrentThread))
					{
						throw new Exception("Storage manager StateHelper is processed in not main thread");
					}

					manager.inProgressRequests.Remove(this);
				}

				switch (newState)
				{
					case RequestState.Closing:
						// The stream is closed on a pool thread, and Disposed is then raised on
						// the main thread, which moves the request to Closed.
						FileStream usedFileStream = fileStream;
						ThreadPool.QueueUserWorkItem(
							_ =>
							{
								usedFileStream.Close();

								ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
								{
									stateHelper.RiseFlag(StateFrag.Disposed);
								});
							});
						break;
					case RequestState.Closed:
						// Only a Closing to Closed transition clears the stream and requests a new
						// pass, since freed space may let waiting requests succeed.
						if (oldState == RequestState.Closing)
						{
							fileStream = null;
							manager.fillStateHelper.SetField(ref manager.isProcessingRequired, true);
						}
						break;
				}

				onChanged?.Invoke(this);
			}

			/// <summary>
			/// InProgress moves to Closed on Free or to Available once a stream exists, Available
			/// moves to Closing on Free, and Closing moves to Closed on Disposed.
			/// </summary>
			private void OnProcessState()
			{
				switch (stateHelper.Value)
				{
					case RequestState.InProgress:
					{
						// Free takes priority over a stream that has already arrived: the request
						// goes straight to Closed, and the stream is closed in the Closed case.
						if (stateHelper.ConsumeFlag(StateFrag.Dispose, true))
						{
							stateHelper.Value = RequestState.Closed;
						}
						else if (fileStream != null)
						{
							stateHelper.Value = RequestState.Available;
						}
						break;
					}
					case RequestState.Available:
					{
						if (stateHelper.ConsumeFlag(StateFrag.Dispose, true))
						{
							stateHelper.Value = RequestState.Closing;
						}
						break;
					}
					case RequestState.Closing:
					{
						if (stateHelper.ConsumeFlag(StateFrag.Disposed, true))
						{
							stateHelper.Value = RequestState.Closed;
						}
						break;
					}
					case RequestState.Closed:
					{
						// This closes a stream that arrived after the request went from InProgress
						// to Closed, then requests a new pass.
						if (fileStream != null)
						{
							FileStream usedFileStream = fileStream;
							fileStream = null;
							ThreadPool.QueueUserWorkItem(
								_ =>
								{
									usedFileStream.Close();

									ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() =>
									{
										manager.fillStateHelper.SetField(ref manager.isProcessingRequired, true);
									});
								});
						}
						break;
					}
				}
			}

			bool IFileRequest.IsFree()
			{
				stateHelper.ProcessState();
				return stateHelper.Value == RequestState.Closed;
			}

			void IFileRequest.Free()
			{
				// This only raises a flag; the transition happens on the next ProcessState, for
				// example when State or IsFree is read.
				stateHelper.RiseFlag(StateFrag.Dispose);
			}
		}
	}
}
