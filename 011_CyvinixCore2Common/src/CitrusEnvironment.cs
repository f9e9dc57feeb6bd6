/*
 * Loads the renderer's pipeline cache from a deflate-compressed file when Setup runs, and writes
 * the cache back to that file when the application exits. The load code and the exit handler
 * resolve the same file under the game's custom data path. If the renderer cannot be queried yet,
 * loading is retried on the next application update, but the exit handler is registered right
 * away.
 */
using System;
using System.IO.Compression;
using System.IO;
using Cyvinix.Core1.Common;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core2.Common
{
	public static class CitrusEnvironment
	{
		public static void Setup()
		{
			SetupPartial();
		}
		private static void SetupPartial()
		{
			void LoadRendererPipelineCache()
			{
				try {
					// Check for Application.Instance == null
					if (!PlatformRenderer.PipelineCacheSupported) {
						return;
					}
				} catch(NullReferenceException) {
					// The load is put off, not dropped, and each retry puts itself off again until
					// the query succeeds.
					Application.InvokeOnNextUpdate(LoadRendererPipelineCache);
					return;
				}

				var cacheFileName = GetPipelineCachePath();
				if (!File.Exists(cacheFileName)) {
					return;
				}

				try {
					using var output = new MemoryStream();
					using var deflateStream = new DeflateStream(File.OpenRead(cacheFileName), CompressionMode.Decompress);
					deflateStream.CopyTo(output);
					PlatformRenderer.SetPipelineCacheData(output.ToArray());
				} catch (Exception ex) {
					try {
						// A file that fails to decompress or apply is deleted, so later starts
						// skip it.
						File.Delete(cacheFileName);
					} catch (Exception e) {
						Log.Instance.Error($"Can not delete PipelineCache file {cacheFileName}", e);
					}

					Log.Instance.Error($"Can not restore PipelineCache {cacheFileName}", ex);
				}
			}

			bool OnExiting()
			{
				if (!PlatformRenderer.PipelineCacheSupported) {
					return true;
				}

				var filepath = GetPipelineCachePath();
				var data = PlatformRenderer.GetPipelineCacheData();

				try {
					// File.Create truncates any earlier cache, so each exit replaces the whole
					// file.
					using var deflateStream = new DeflateStream(File.Create(filepath), CompressionMode.Compress);
					deflateStream.Write(data, 0, data.Length);
				} catch (Exception ex) {
					Log.Instance.Error($"Can not dump PipelineCache {filepath}", ex);
				}

				return true;
			}

			string GetPipelineCachePath()
			{
				return GameSystem.GameEnvironment.GetDataCustomFilePath("PipelineCache.bin");
			}

			LoadRendererPipelineCache();
			Application.Exiting += OnExiting;
		}
	}
}
