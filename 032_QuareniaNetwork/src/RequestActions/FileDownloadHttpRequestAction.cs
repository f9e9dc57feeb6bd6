/*
 * Downloads a URL into a local file, resuming a partial download where it can, and reports
 * progress and sizes through the request context. PerformRequest first asks for the size with a
 * HEAD request. It then works out a resume offset, from the temp file or, when an IPreoccupation
 * is supplied, from a .len sidecar file, and sends a GET with a Range header whose body is
 * streamed into the temp file. The temp path and the default result path both use the MD5 hex of
 * the absolute URL as the file name, so every attempt for one URL shares the same temp file. After
 * an optional integrity check the temp file is moved over the result path, and the UTF-8 bytes of
 * that path, not the file's contents, are returned as the response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quarenia.Common.Extensions;
using Quarenia.DeviceInfo;

namespace Quarenia.Network.RequestActions
{
    public class FileDownloadHttpRequestAction : HttpRequestAction
    {
        /// <summary>
        /// Returned when no writable stream is obtained, or when the stream is not positioned at
        /// the resume offset; it reports the total size that was to be written, is final and is not
        /// terminal.
        /// </summary>
        public class CachingError : INetworkError
        {
            private readonly string message;

            bool INetworkError.IsFinal => true;
            bool INetworkError.IsTerminal => false;
            string INetworkError.Message => message;

            public CachingError(long cacheSize)
            {
                message = $"Can not cache {cacheSize} bytes";
            }
        }

        /// <summary>
        /// Lets a caller supply the target file stream for a given path, required size and offset;
        /// PerformRequest requires the returned stream's Position to equal the offset and releases
        /// it through Free instead of disposing it.
        /// </summary>
        public interface IPreoccupation
        {
            Task<IResult> Occupy(string path, long requiredSize, long offset, CancellationToken cancellationToken);

            public interface IResult
            {
                public FileStream Stream { get; }
                Task<bool> Free();
            }
        }

        /// <summary>
        /// Includes the URL, so every download of one URL shares one cache key regardless of
        /// resultPath or headers.
        /// </summary>
        public override string UniversalId => $"{nameof(FileDownloadHttpRequestAction)}:{Url}";

        /// <summary>
        /// Called with the temp file path after the download; returning false deletes the temp file
        /// and fails the request.
        /// </summary>
        private readonly Func<string, bool>? integrityCheck;

        private readonly string? resultPath;
        private readonly bool resumeIfExists;
        private readonly IPreoccupation? preoccupation;

        public FileDownloadHttpRequestAction(Uri url, bool resumeIfExists, string? resultPath = null, Func<string, bool>? integrityCheck = null, Dictionary<string, string>? headers = null, IPreoccupation? preoccupation = null)
            : base(url, HttpRequestType.Get, (HttpContent?)null, headers)
        {
            this.resultPath = resultPath;
            this.resumeIfExists = resumeIfExists;
            this.integrityCheck = integrityCheck;
            this.preoccupation = preoccupation;
        }

        public override async Task<(byte[]? rawResponse, INetworkError? error)> PerformRequest(IRequestActionContext context)
        {
            // Same URL always gives the same temp file, which is what makes resuming across
            // separate runs possible.
            var tempPath = GetTempPath(Url);
            // With a preoccupation the temp file's length is not used as the resume point; the
            // count of bytes written is kept in this sidecar instead.
            var tempLenPath = preoccupation != null ? $"{tempPath}.len" : null;
            var localPath = resultPath ?? GetResultPath(Url);

            FileStream? fileStream = null;
            IPreoccupation.IResult? lenFileOccupationResult;

            var startFrom = 0L;

            // Null when the HEAD response is not 200 or carries no Content-Length; any exception
            // from the call propagates to the caller.
            var remoteFileSize = await TryGetRemoteFileSizeAsync(context.CancellationTokenSource.Token);
            {
                // The temp directory must exist before any stream is opened on the temp path.
                var dirInfo = Path.GetDirectoryName(tempPath);
                if (dirInfo != null)
                {
                    Directory.CreateDirectory(dirInfo);
                }
            }

            if (remoteFileSize != null)
            {
                context.TotalSize = remoteFileSize.Value;
            }

            if (resumeIfExists)
            {
                if (preoccupation == null)
                {
                    // Without a preoccupation the temp file's current length counts as bytes
                    // already downloaded, e.g. a 4096-byte temp file makes the Range start at
                    // 4096.
                    if (await tempPath.ExistsAsync())
                    {
                        var info = new FileInfo(tempPath);
                        startFrom = info.Length;
                        context.AvailableSize = startFrom;
                    }
                }
                else
                {
                    // Sidecar format: one byte holding the digit count, then that many ASCII
                    // digits, e.g. position 12345 is stored as 5 followed by "12345".
                    if (await tempLenPath.ExistsAsync())
                    {
                        var lenBytes = await File.ReadAllBytesAsync(tempLenPath, context.CancellationTokenSource.Token);
                        var countLen = lenBytes[0];
                        // An unparsable offset, a missing temp file, or an offset past the temp
                        // file's end all restart the download from 0.
                        if (!long.TryParse(Encoding.Default.GetString(lenBytes, 1, countLen), out startFrom))
                        {
                            startFrom = 0;
                        }
                        else if (!await tempPath.ExistsAsync())
                        {
                            startFrom = 0;
                        }
                        else
                        {
                            var info = new FileInfo(tempPath);
                            if (startFrom > info.Length)
                            {
                                startFrom = 0;
                            }
                        }
                        context.AvailableSize = startFrom;
                    }
                }
            }

            // The GET is skipped only when the remote size is known and the temp file already
            // holds exactly that many bytes, e.g. remote 1000 and startFrom 1000 go straight to
            // the integrity check and move.
            if (remoteFileSize == null || startFrom != remoteFileSize)
            {
                var request = GetRequestMessage();
                // Requests bytes from startFrom to the end; with startFrom 0 this asks for the
                // whole file.
                request.Headers.Range = new RangeHeaderValue(startFrom, null);

                using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, context.CancellationTokenSource.Token);

                // Any other status, including a rejected range, is turned into an error by
                // CheckResponseError below.
                if ((response.StatusCode == HttpStatusCode.OK) || (response.StatusCode == HttpStatusCode.PartialContent))
                {
                    // A plain 200 means the server ignored the range and sent the whole body, so
                    // writing must start again at offset 0.
                    if (response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        startFrom = 0;
                    }

                    // A partial response's Content-Length counts only the remaining bytes, so the
                    // total is remaining plus offset, e.g. 600 + 400 = 1000; a missing length
                    // leaves just the offset.
                    remoteFileSize = (response.Content.Headers.ContentLength ?? 0) + startFrom;

                    context.TotalSize = remoteFileSize.Value;

                    // Initial percentage from the resume point, e.g. 400 of 1000 bytes gives 40.
                    context.Progress = (int)((float)startFrom * 100 / remoteFileSize);

                    IPreoccupation.IResult? occupationResult;
                    if (preoccupation == null)
                    {
                        // Append continues after the bytes already on disk, Create truncates for a
                        // fresh start; FileShare.None keeps other openers out while writing.
                        var fileMode = startFrom > 0 ? FileMode.Append : FileMode.Create;
                        fileStream = new FileStream(tempPath, fileMode, FileAccess.Write, FileShare.None);
                        occupationResult = null;
                        lenFileOccupationResult = null;
                    }
                    else
                    {
                        occupationResult = await preoccupation.Occupy(tempPath, remoteFileSize.Value, startFrom, context.CancellationTokenSource.Token);
                        // Reserves 100 bytes at offset 0 for the sidecar that records the written
                        // length.
                        lenFileOccupationResult = await preoccupation.Occupy(tempLenPath, 100, 0, context.CancellationTokenSource.Token);

                        fileStream = occupationResult?.Stream;
                    }

                    // Writing must continue exactly at the resume offset; otherwise the stream is
                    // released and the request fails with a CachingError.
                    if (fileStream == null || fileStream.Position != startFrom)
                    {
                        if (occupationResult != null)
                        {
                            await occupationResult.Free();
                        }
                        else if (fileStream != null)
                        {
                            await fileStream.DisposeAsync();
                        }

                        return (null, new CachingError(remoteFileSize.Value));
                    }

                    try
                    {
                        await using var remoteStream = await response.Content.ReadAsStreamAsync();
                        await remoteStream.CopyToAsync(
                            fileStream,
                            progress: new StreamExtensions.DelegatableProgress(async copiedBytes =>
                            {
                                // copiedBytes counts only this response's bytes, so the offset is
                                // added, e.g. 400 + 300 of 1000 gives 70.
                                context.Progress = (int)(((float)copiedBytes + startFrom) * 100 / remoteFileSize);

                                if (preoccupation != null)
                                {
                                    var bytes = Encoding.ASCII.GetBytes(fileStream.Position.ToString());
                                    var countBytes = new[] { (byte)bytes.Length };

                                    if (lenFileOccupationResult != null)
                                    {
                                        // The data file is flushed before its position is
                                        // recorded, so the sidecar does not claim bytes that are
                                        // still only in a buffer.
                                        await fileStream.FlushAsync();
                                        // The record is rewritten from the start each time; stale
                                        // trailing bytes from a longer earlier value are ignored
                                        // because of the leading digit count.
                                        await lenFileOccupationResult.Stream.SeekAsync(0, SeekOrigin.Begin);
                                        await lenFileOccupationResult.Stream.WriteAsync(countBytes, 0, countBytes.Length);
                                        await lenFileOccupationResult.Stream.WriteAsync(bytes, 0, bytes.Length);
                                        await lenFileOccupationResult.Stream.FlushAsync();
                                    }
                                }
                            }),
                            cancellationToken: context.CancellationTokenSource.Token);

                        context.AvailableSize = fileStream.Position;
                    }
                    finally
                    {
                        // Runs on success, cancellation or exception alike, so the stream and both
                        // reservations are always released.
                        if (occupationResult != null)
                        {
                            await occupationResult.Free();
                        }
                        else
                        {
                            await fileStream.DisposeAsync();
                        }

                        if (lenFileOccupationResult != null)
                        {
                            await lenFileOccupationResult.Free();
                        }
                    }
                }
                else
                {
                    return (null, await CheckResponseError(response));
                }
            }

            // Once the download stage is over the sidecar is removed, so a later attempt does not
            // resume from it.
            if (tempLenPath != null && await tempLenPath.ExistsAsync())
            {
                await tempLenPath.DeleteAsync();
            }

            // A failed check deletes the temp file so the next attempt downloads from scratch; the
            // error is final and not terminal.
            if (integrityCheck != null && !integrityCheck(tempPath))
            {
                if (await tempPath.ExistsAsync())
                {
                    await tempPath.DeleteAsync();
                }

                return (null, new CommonNetworkError("Downloaded file is corrupted", true, false));
            }

            var localDirInfo = Path.GetDirectoryName(localPath);
            if (localDirInfo != null)
            {
                Directory.CreateDirectory(localDirInfo);
            }

            // An existing file at the result path is replaced.
            if (await localPath.ExistsAsync())
            {
                await localPath.DeleteAsync();
            }

            await tempPath.MoveAsync(localPath);

            context.Progress = 100;

            // The response payload is the result path encoded as UTF-8, which the response handler
            // has to decode.
            return (StringToByteArray(localPath), null);
        }

        /// <summary>
        /// Sends a HEAD request on the shared client to learn the size without downloading the
        /// body.
        /// </summary>
        private async Task<long?> TryGetRemoteFileSizeAsync(CancellationToken token)
        {
            var request = new HttpRequestMessage(HttpMethod.Head, Url);
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Content.Headers.ContentLength;
            }

            return null;
        }

        /// <summary>
        /// Lowercase hex of the MD5 digest of the ASCII bytes, always 32 characters; here it only
        /// derives file names from URLs.
        /// </summary>
        private static string CreateMd5Hash(string input)
        {
            using var md5 = MD5.Create();

            var bytesInput = Encoding.ASCII.GetBytes(input);
            var bytesHash = md5.ComputeHash(bytesInput);
            var sb = new StringBuilder();

            foreach (var t in bytesHash)
            {
                sb.Append(t.ToString("x2"));
            }

            return sb.ToString();
        }

        private static string GetTempPath(Uri url) =>
            Path.Combine(Quarenia.DeviceInfo.DeviceInfo.Instance.TemporaryLocalStoragePath, CreateMd5Hash(url.AbsoluteUri));

        /// <summary>
        /// Default destination: the same hashed name, placed under local storage instead of
        /// temporary storage.
        /// </summary>
        private static string GetResultPath(Uri url) =>
            Path.Combine(Quarenia.DeviceInfo.DeviceInfo.Instance.LocalStoragePath, CreateMd5Hash(url.AbsoluteUri));

        private byte[] StringToByteArray(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }
    }
}
