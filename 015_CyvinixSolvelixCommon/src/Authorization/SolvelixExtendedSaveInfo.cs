/*
 * Adds build number and version to the server SaveInfo and builds it from a storage. The storage
 * is serialized through a Deflate stream and Base64 encoded to become the save data. Compression
 * and building are separate steps, so a caller can compress on another thread and build the save
 * info afterwards.
 */
using System;
using System.IO;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.PlatformInfo;
using Quarenia.Solvelix.Server.Requests;
using Yuzu;

namespace Cyvinix.Solvelix.Common.Authorization
{
	public class SolvelixExtendedSaveInfo : SaveInfo
	{
		[YuzuMember("bNum")]
		public string BuildNumber { get; [Obsolete("Yuzu only")]set; }
		[YuzuMember("bVer")]
		public string BuildVersion { get; [Obsolete("Yuzu only")]set; }

		[Obsolete("Yuzu only")]
		public SolvelixExtendedSaveInfo() { }

		public SolvelixExtendedSaveInfo(string saveId, int version, int revision, string cheatInfo, string data, string buildNumber, string buildVersion) : base(saveId, version, revision, cheatInfo, data)
		{
			BuildNumber = buildNumber;
			BuildVersion = buildVersion;
		}


		/// <summary>
		/// Compresses synchronously on the calling thread. SolvelixAuthorization instead compresses
		/// on the thread pool and calls BuildFromCompressedStorage afterwards.
		/// </summary>
		public static SolvelixExtendedSaveInfo BuildFromStorage<S>(AsyncStorage2<S> save, bool saveIdInitializationRequired) where S : AsyncStorage2<S>, new()
		{
			return BuildFromCompressedStorage(CompressStorage(save), saveIdInitializationRequired);
		}

        public static SolvelixExtendedSaveInfo BuildFromCompressedStorage(string compressedSave, bool saveIdInitializationRequired) {
            // The save id is taken from SolvelixAuthorization only when requested, which requires
            // it to be activated. Version is fixed at 1, revision is the application version, and
            // cheat info is empty.
            return new SolvelixExtendedSaveInfo(saveIdInitializationRequired ? SolvelixAuthorization.Instance.SaveId : null, 1, GameEnvironment.ApplicationVersion, "", compressedSave, PlatformInfoManager.Instance?.BuildNumber, PlatformInfoManager.Instance?.BuildVersion);
        }

		public static string CompressStorage<S>(AsyncStorage2<S> save) where S : AsyncStorage2<S>, new()
		{
			using (var ms = new MemoryStream()) {
				// The stream is left open so that disposing the DeflateStream flushes the last
				// compressed block into ms before its length is read.
				using (var ds = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Compress, true)) {
					save.SerializeToStream(ds);
				}
				ms.Flush();
				var data = new byte[ms.Length];
				// GetBuffer can be longer than the written data, so only Length bytes are copied.
				Array.Copy(ms.GetBuffer(), data, data.Length);
				return Convert.ToBase64String(data);
			}
		}
	}
}
