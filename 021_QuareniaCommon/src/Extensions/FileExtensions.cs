/*
 * Runs synchronous file operations (seek, exists, delete, move) inside tasks started with
 * Task.Factory.StartNew so that callers can await them. Each method forwards its arguments
 * unchanged to the matching FileStream or File call.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quarenia.Common.Extensions
{
    public static class FileExtensions
    {
        public static async Task<long> SeekAsync(this FileStream fileStream, long offset, SeekOrigin origin)
        {
            return await Task.Factory.StartNew(() => fileStream.Seek(offset, origin));
        }

        public static async Task<bool> ExistsAsync(this string path)
        {
            return await Task.Factory.StartNew(() => File.Exists(path));
        }

        /// <summary>
        /// Any exception from File.Delete is stored in the returned task and rethrown when the task
        /// is awaited, not when this method is called.
        /// </summary>
        public static Task DeleteAsync(this string path)
        {
            return Task.Factory.StartNew(() => File.Delete(path));
        }

        public static Task MoveAsync(this string sourceFileName, string destFileName)
        {
            return Task.Factory.StartNew(() => File.Move(sourceFileName, destFileName));
        }
    }
}
