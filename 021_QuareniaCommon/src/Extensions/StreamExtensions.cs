/*
 * Copies one stream into another in chunks and awaits an optional progress callback with the
 * running byte total after each chunk is written. IProgress makes reporting awaitable, and
 * DelegatableProgress adapts a Func<long, Task> to that interface so a lambda can act as the
 * reporter.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quarenia.Common.Extensions
{
    public static class StreamExtensions
    {
        public interface IProgress
        {
            Task Report(long count);
        }

        public class DelegatableProgress : IProgress
        {
            private readonly Func<long, Task> onReport;

            public DelegatableProgress(Func<long, Task> onReport)
            {
                this.onReport = onReport;
            }

            public async Task Report(long count)
            {
                await onReport(count);
            }
        }

        /// <summary>
        /// The cancellation token goes to every read and write but not to progress.Report.
        /// </summary>
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize = 81920,
            IProgress progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (!source.CanRead)
                throw new ArgumentException("Has to be readable", nameof(source));
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));
            if (!destination.CanWrite)
                throw new ArgumentException("Has to be writable", nameof(destination));
            if (bufferSize < 0)
                throw new ArgumentOutOfRangeException(nameof(bufferSize));
        
            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;
            int bytesRead;
            // A read may return fewer bytes than the buffer holds, so only bytesRead bytes are
            // written. A read that returns 0 marks the end of the source and stops the loop.
            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                // The reported count is cumulative: copying 200,000 bytes with full 81,920-byte
                // reads reports 81920, then 163840, then 200000.
                totalBytesRead += bytesRead;
                if (progress != null)
                    await progress.Report(totalBytesRead);
            }
        }
    }
}
