/*
 * Adapts StorageManager occupation to the downloader's preoccupation interface. Occupy starts an
 * occupation request and returns a task that completes with a result wrapping the request once it
 * becomes Available, or with null if it reaches Closed first. The result's Free frees the request
 * and returns a task that completes with true once the request reaches Closed, so the caller can
 * await release of the stream.
 */
namespace Cyvinix.Core1.Common.StorageManagement
{
	using System.IO;
	using System.Threading;
	using System.Threading.Tasks;
	using Quarenia.Network.RequestActions;
	using Lime;

	public class StorageToNetworkPreoccupationAdapter : FileDownloadHttpRequestAction.IPreoccupation
	{
		private class PreoccupationResult : FileDownloadHttpRequestAction.IPreoccupation.IResult
		{
			private readonly StorageManager.IFileRequest fileRequest;

			/// <summary>
			/// The onChanged callback in Occupy completes this when the request reaches Closed.
			/// </summary>
			private readonly TaskCompletionSource<bool> freeCompletionSource;
			FileStream FileDownloadHttpRequestAction.IPreoccupation.IResult.Stream => fileRequest.Stream;

			public PreoccupationResult(
				StorageManager.IFileRequest fileRequest,
				TaskCompletionSource<bool> freeCompletionSource)
			{
				this.fileRequest = fileRequest;
				this.freeCompletionSource = freeCompletionSource;
			}

			public Task<bool> Free()
			{
				fileRequest.Free();
				return freeCompletionSource.Task;
			}
		}

		private readonly StorageManager.IOccupationReason occupationReason;

		public StorageToNetworkPreoccupationAdapter(StorageManager.IOccupationReason occupationReason)
		{
			this.occupationReason = occupationReason;
		}

		Task<FileDownloadHttpRequestAction.IPreoccupation.IResult> FileDownloadHttpRequestAction.IPreoccupation.Occupy(
			string path,
			long requiredSize,
			long offset,
			CancellationToken cancellationToken)
		{
			TaskCompletionSource<FileDownloadHttpRequestAction.IPreoccupation.IResult> taskCompletionSource =
				new TaskCompletionSource<FileDownloadHttpRequestAction.IPreoccupation.IResult>();

			TaskCompletionSource<bool> freeCompletionSource = new TaskCompletionSource<bool>();

			// Must start as null for OccupyFile, and receives the new request, which the
			// cancellation callback reads.
			StorageManager.IFileRequest request = null;
			StorageManager.Instance.OccupyFile(
				path,
				requiredSize,
				offset,
				occupationReason,
				ref request,
				innerRequest =>
				{
					// TrySetResult makes repeated notifications harmless; a Closed after Available
					// leaves the first result in place, and InProgress and Closing are ignored.
					switch (innerRequest.State)
					{
						case StorageManager.RequestState.Available:
							taskCompletionSource.TrySetResult(new PreoccupationResult(innerRequest, freeCompletionSource));
							break;
						case StorageManager.RequestState.Closed:
							// A request freed before it became Available yields a null result and
							// also completes the free task.
							taskCompletionSource.TrySetResult(null);
							freeCompletionSource.TrySetResult(true);
							break;
					}
				});

			// Cancellation is handled on the update after the token is cancelled; a request still
			// InProgress is freed, while one already Available is left for the caller to free.
			cancellationToken.Register(() => Application.InvokeOnNextUpdate(() =>
			{
				if (request.State != StorageManager.RequestState.InProgress)
				{
					return;
				}

				if (cancellationToken.IsCancellationRequested)
				{
					request.Free();
				}
			}));

			return taskCompletionSource.Task;
		}
	}
}
