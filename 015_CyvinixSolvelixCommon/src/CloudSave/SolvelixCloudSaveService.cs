/*
 * Keeps a cloud copy of game progress in step with the local one, using network requests keyed by
 * the current save id. DownloadSave starts a fetch. Its payload is base64-decoded, inflated and
 * read into a SharedStorage, which is held until ConsumeServerProgress takes it. Changed is raised
 * after every successful fetch that carries data, whether or not decoding worked. A failed decode
 * marks server progress invalid, and UploadSave sends nothing while that mark is set.
 * RemoteSaveChanged fires when authorization changes and a save id is present.
 */
namespace Cyvinix.Solvelix.Common.CloudSave
{
    using Cyvinix.Core1.Common;
    using Cyvinix.Core1.Common.Store;
    using Cyvinix.Core1.Common.Utils;
    using CyvaNex.Common.CloudSave;
    using Cyvinix.Solvelix.Common.Authorization;
    using Quarenia.Network;
    using Quarenia.Solvelix.Server.Requests;
    using System;
    using System.IO;
    using System.IO.Compression;

    public class SolvelixCloudSaveService : ICloudSaveService
    {
        readonly SubscriptionHelper changed;
        readonly SubscriptionHelper remoteSaveChanged;
        readonly RequestParams DownloadSaveRequestParams;
        readonly RequestParams UploadSaveRequestParams;
        readonly ISubscription subscription;

        NetworkRequest<FeatchSaveResult> downloadSaveRequest;
        NetworkRequest<SaveGameResult> uploadSaveRequest;

        private SharedStorage serverProgress;
        private bool isServerProgressInvalid;

        SubscriptionHelper ICloudSaveService.Changed => this.changed;

        SubscriptionHelper ICloudSaveService.RemoteSaveChanged => this.remoteSaveChanged;

        public SolvelixCloudSaveService()
        {
            // Download requests are not batched or cached, read the save id lazily through the
            // lambda, and retry with exponential backoff from a one-second base.
            this.DownloadSaveRequestParams = new RequestParams(
                BatchingType.NoBatch,
                CachingType.NoCache,
                () => SolvelixAuthorization.Instance.SaveId,
                ClearMethod.GCAfterComplete,
                RepeatRequestStrategies.ExponentialBackoff(
                    true,
                    TimeSpan.FromSeconds(1),
                    2,
                    -1));

            // Same settings as downloads, except that uploads are batched.
            this.UploadSaveRequestParams = new RequestParams(
                BatchingType.Batch,
                CachingType.NoCache,
                () => SolvelixAuthorization.Instance.SaveId,
                ClearMethod.GCAfterComplete,
                RepeatRequestStrategies.ExponentialBackoff(
                    true,
                    TimeSpan.FromSeconds(1),
                    2,
                    -1));

            this.changed = new BasicSubscriptionHelper(nameof(SolvelixCloudSaveService));
            this.remoteSaveChanged = new BasicSubscriptionHelper(nameof(SolvelixCloudSaveService));
            SolvelixAuthorization.Instance.Changed.Subscribe(ref this.subscription, null, this.AuthorizationChanged);
        }

        void AuthorizationChanged()
        {
            // A change that leaves no save id, such as signing out, raises nothing.
            if (SolvelixAuthorization.Instance.SaveId == null)
                return;

            this.remoteSaveChanged.Notify();
        }

        void HandleDownloadSaveResult(NetworkRequest<FeatchSaveResult> request)
        {
            // A failed or unfinished request leaves the held progress and the invalid flag as they
            // were.
            if (request.IsCompeteSuccessful == false)
                return;

            if (request.Response == null || string.IsNullOrEmpty(request.Response.Data))
                return;

            if (TryDecodeDownloadedSave(request.Response.Data, out SharedStorage serverSave))
            {
                // A later successful decode is the only thing that clears the invalid flag set
                // below.
                this.isServerProgressInvalid = false;
                this.serverProgress = serverSave;
                this.changed.Notify();
            }
            else
            {
                // Setting the flag stops UploadSave from overwriting a server save that could not
                // be read, and dropping serverProgress makes ConsumeServerProgress return null.
                this.isServerProgressInvalid = true;
                this.serverProgress = null;
                this.changed.Notify();
            }
        }

        bool TryDecodeDownloadedSave(string data, out SharedStorage result)
        {
            // A fresh storage is assigned even on failure, because out parameters must be set; the
            // caller ignores it when this returns false.
            result = new SharedStorage();
            try
            {
                var decoded = Convert.FromBase64String(data);
                // A payload that decodes to zero bytes is treated as unreadable rather than as
                // empty progress.
                if (decoded.Length == 0)
                    return false;

                // DeflateStream expects raw deflate data with no gzip or zlib header. leaveOpen
                // lets the outer using dispose the MemoryStream.
                using (var compressionStream = new MemoryStream(decoded))
                using (var stream = new DeflateStream(compressionStream, CompressionMode.Decompress, leaveOpen: true))
                    return result.TryReadFromStream(stream);
            }
            catch (Exception e)
            {
                // Any exception, such as a FormatException from bad base64 or an
                // InvalidDataException from corrupt deflate data, is logged at info level and
                // reported as a failed decode.
                Log.Instance.Info("SolvelixCloudSaveService.DownloadSaveError:" + e.Message);
                return false;
            }
        }

        SharedStorage ICloudSaveService.ConsumeServerProgress()
        {
            // The hand-off is one-shot: a second call returns null until another download
            // succeeds.
            SharedStorage result = this.serverProgress;
            this.serverProgress = null;
            return result;
        }

        void ICloudSaveService.DownloadSave()
        {
            if (SolvelixAuthorization.Instance.SaveId == null)
                return;

            // Disposing the previous request first means only the newest fetch delivers a result
            // to HandleDownloadSaveResult.
            this.downloadSaveRequest?.Dispose();
            this.downloadSaveRequest = NetworkManager.Instance.ExecuteRequest(
                new FetchSaveAction(
                    SolvelixAuthorization.Instance.SaveId,
                    SolvelixAuthorization.Instance.SaveId,
                    null),
                FetchSaveAction.DefaultHandler,
                this.DownloadSaveRequestParams);

            this.downloadSaveRequest.Changed += this.HandleDownloadSaveResult;
        }

        void ICloudSaveService.UploadSave(SharedStorage save, Action beforeUpload, Action afterUpload)
        {
            // When upload is blocked, beforeUpload is not invoked either, so callers see neither
            // callback.
            if (SolvelixAuthorization.Instance.SaveId == null || this.isServerProgressInvalid)
                return;

            beforeUpload?.Invoke();

            this.uploadSaveRequest?.Dispose();
            this.uploadSaveRequest = NetworkManager.Instance.ExecuteRequest(
                new SaveGameAction<SolvelixExtendedSaveInfo>(SolvelixExtendedSaveInfo.BuildFromStorage(save, true)),
                SaveGameAction<SolvelixExtendedSaveInfo>.DefaultHandler,
                this.UploadSaveRequestParams);

            // afterUpload runs only on success. A "gdpr" server error code resets progress through
            // SolvelixAuthorization, and any other failure is dropped here.
            this.uploadSaveRequest.Changed += r =>
            {
                if (r.IsCompeteSuccessful)
                {
                    afterUpload?.Invoke();
                }
                else
                {
                    if (r.Error is StandartServerError<ServerError> standartServerError
                        && standartServerError.Error.Code == "gdpr")
                    {
                        SolvelixAuthorization.ResetProgressByGdpr();
                    }
                }
            };
        }

        void ICloudSaveService.OnAttached()
        {
        }

        void ICloudSaveService.OnDetached()
        {
        }
    }
}
