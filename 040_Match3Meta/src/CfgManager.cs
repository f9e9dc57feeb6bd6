/*
 * Finds config and level files in three sources, checked in a fixed order: signed files downloaded
 * into the temporary data directory, a local directory that can be redirected at runtime, and the
 * asset bundle. Downloaded files carry an HMAC-MD5 header that is checked each time they are
 * opened. The static constructor drops the downloaded set when its version is not above the
 * bundle's. Writes and deletions touch only the local directories.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Match3.Game;
using Logger = Lime.Logger;

namespace Match3.Meta
{
	public static class CfgManager
	{
		const string VersionFile = "Version.txt";
		const string DefaultDictionaryDir = "../../../Data/";
		static readonly TimeSpan checkUpdatesInterval = TimeSpan.FromMinutes(5);
		const string DefaultLevelsAssets = "../../../Data/Group_Match3Meta/Group_Levels/";
		const string DefaultLevelsDir = "../../../Data/Group_Match3Meta/Group_Levels/Assets_Pool/";
		const string DefaultConfigsDir = "../../../Data/Group_Match3Meta/Group_Levels/Master/";

		/// <summary>
		/// Downloaded configs and their LevelsPool subfolder live under the temporary data
		/// directory, and OpenDownloadedConfigFile may delete this whole tree.
		/// </summary>
		static string DownloadedConfigsDir => Path.Combine(Toolbox.GetDataDirectory(DataDirectoryType.Temporary), "Configs/1.0.0/");
		static string InternalConfigsDir => "Group_Match3Meta/Group_Levels/Master/";
		static string DownloadedLevelsDir => Path.Combine(DownloadedConfigsDir, "LevelsPool/");
		static string InternalLevelsDir => "Group_Match3Meta/Group_Levels/Assets_Pool/";

		public static string GitPoolDir => "Data/Group_Match3Meta/Group_Levels/Assets_Pool/";
		public static string ThumbnailsDir => Path.Combine(Toolbox.GetDataDirectory(DataDirectoryType.Cache), "Thumbnails/");
		static string TempConfigsDir => Path.Combine(Toolbox.GetDataDirectory(DataDirectoryType.Cache), "Configs_tmp/");

		/// <summary>
		/// Starts as a relative path, and ResetConfigsDirectories can swap it together with
		/// LocalLevelsDir. All local reads, writes and existence checks use the current values.
		/// </summary>
		public static string LocalConfigsDir { get; private set; } = DefaultConfigsDir;

		public static string LocalLevelsDir { get; private set; } = DefaultLevelsDir;

		static DateTime checkStartedAt;
		static Lime.Task checkUpdatesTask;
		/// <summary>
		/// ReloadConfigsIfNecessary checks this flag and clears it only after the reload has run.
		/// </summary>
		static volatile bool dirty;

		/// <summary>
		/// Runs once before first use. If a downloaded Version.txt passes its hash check, its
		/// number is compared with the bundle's: downloaded 3 against bundle 5 deletes the
		/// downloaded tree, while downloaded 6 keeps it. A bundle file that fails to parse reads as
		/// -1.
		/// </summary>
		static CfgManager()
		{
			if (TryReadDownloadedVersion(out int downloadedVersion)) {
				int bundleVersion;
				using (var stream = Lime.AssetBundle.Current.OpenFile(InternalConfigsDir + VersionFile, FileMode.Open)) {
					bundleVersion = ReadInteger(stream);
				}

				if (downloadedVersion <= bundleVersion) {
					Directory.Delete(DownloadedConfigsDir, true);
					Logger.Write("Deleted downloaded config files (ver {0}) because bundle has newer ones (ver {1})", downloadedVersion, bundleVersion);
				}
			}
		}

		/// <summary>
		/// Both directories are set before CityManager.Invalidate is called, so reads that follow
		/// it resolve against the new pair.
		/// </summary>
		public static void ResetConfigsDirectories(string configsDirectory, string levelsDirectory)
		{
			LocalConfigsDir = configsDirectory;
			LocalLevelsDir = levelsDirectory;
			CityManager.Invalidate();
		}

		public static void ResetConfigsDirectories()
		{
			LocalConfigsDir = DefaultConfigsDir;
			LocalLevelsDir = DefaultLevelsDir;
			CityManager.Invalidate();
		}

		static void ReloadConfigs()
		{
			CityManager.Invalidate();
		}

		public static void ReloadConfigsIfNecessary()
		{
			if (dirty) {
				ReloadConfigs();
				dirty = false;
			}
		}

		public static string GetLocalConfigPath(string fileName)
		{
			return Path.Combine(LocalConfigsDir, fileName);
		}

		public static string GetLocalLevelPath(string fileName)
		{
			return Path.Combine(LocalLevelsDir, fileName);
		}

		public static bool ConfigFileExists(string fileName, bool onlyLocal = false)
		{
			return ManagedFileExists(DownloadedConfigsDir, LocalConfigsDir, InternalConfigsDir, fileName, onlyLocal);
		}

		public static bool LevelFileExists(string fileName, bool onlyLocal = false)
		{
			return ManagedFileExists(DownloadedLevelsDir, LocalLevelsDir, InternalLevelsDir, fileName, onlyLocal);
		}

		/// <summary>
		/// Checks the downloaded copy, then the local one, then the bundle. onlyLocal skips only
		/// the downloaded copy, so bundle files still count as existing.
		/// </summary>
		static bool ManagedFileExists(string downloadDir, string localDir, string internalDir, string fileName, bool onlyLocal)
		{
			return (!onlyLocal && File.Exists(Path.Combine(downloadDir, fileName))) ||
				File.Exists(Path.Combine(localDir, fileName)) ||
				Lime.AssetBundle.Current.FileExists(Path.Combine(internalDir, fileName));
		}

		public static Stream OpenDictionaryFileRead(string fileName, bool onlyLocal = false)
		{
			// Passes an empty bundle directory, so the localized bundle lookup uses the bare file
			// name. The local fallback is the fixed data directory, not LocalConfigsDir.
			return OpenReadManagedFile(DownloadedConfigsDir, DefaultDictionaryDir, "", fileName, onlyLocal, true);
		}

		public static Stream OpenConfigFileRead(string fileName, bool onlyLocal = false)
		{
			return OpenReadManagedFile(DownloadedConfigsDir, LocalConfigsDir, InternalConfigsDir, fileName, onlyLocal);
		}

		public static Stream OpenConfigFileWrite(string fileName)
		{
			return OpenWriteManagedFile(LocalConfigsDir, fileName);
		}

		public static Stream OpenLevelFileRead(string fileName, bool onlyLocal = false)
		{
			return OpenReadManagedFile(DownloadedLevelsDir, LocalLevelsDir, InternalLevelsDir, fileName, onlyLocal);
		}

		public static Stream OpenLevelFileWrite(string fileName)
		{
			return OpenWriteManagedFile(LocalLevelsDir, fileName);
		}

		/// <summary>
		/// File.Delete does not throw for a missing file, so that case returns true. Any exception,
		/// such as a missing directory or a locked file, returns false.
		/// </summary>
		public static bool RemoveLevelFile(string fileName)
		{
			try {
				File.Delete(Path.Combine(LocalLevelsDir, fileName));
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// A downloaded file is used only if its hash verifies. Otherwise the local file is opened
		/// for shared reading, and if it is missing too the bundle is asked, using the localized
		/// variant when localized is set.
		/// </summary>
		static Stream OpenReadManagedFile(string downloadDir, string localDir, string internalDir, string fileName, bool onlyLocal, bool localized = false)
		{
			if (!onlyLocal && OpenReadDownloadedFile(downloadDir, fileName) is Stream s) {
				return s;
			}
			var p = Path.Combine(localDir, fileName);
			if (!File.Exists(p)) {
				return localized ? Lime.AssetBundle.Current.OpenFileLocalized(Path.Combine(internalDir, fileName)) : Lime.AssetBundle.Current.OpenFile(Path.Combine(internalDir, fileName), FileMode.Open);
			}
			return File.Open(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		public static Stream OpenWriteManagedFile(string localDir, string fileName)
		{
			return File.Open(Path.Combine(localDir, fileName), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
		}

		static bool TryReadDownloadedVersion(out int downloadedVersion)
		{
			using (var stream = OpenDownloadedConfigFile(VersionFile)) {
				if (stream != null) {
					downloadedVersion = ReadInteger(stream);
					return true;
				}
			}
			downloadedVersion = 0;
			return false;
		}

		/// <summary>
		/// The key varies with the name: the file name's ASCII bytes overwrite the start of a
		/// 64-byte buffer, and names longer than 64 bytes are cut at 64.
		/// </summary>
		static byte[] GetFileHMACKey(string fileName)
		{
			// Placeholder: supply the real 64-byte key.
			var key = new byte[64];

			var fileNameBytes = System.Text.Encoding.ASCII.GetBytes(fileName);
			for (int i = 0; i < fileNameBytes.Length && i < key.Length; i++) {
				key[i] = fileNameBytes[i];
			}

			return key;
		}

		static void SaveDownloadedConfigToTempDir(MemoryStream contents, string fileName)
		{
			SaveDownloadedConfigToTempDir(contents, fileName, string.Empty);
		}

		static void SaveDownloadedConfigToTempDir(MemoryStream contents, string fileName, string relativeToTempConfigsDirPath)
		{
			// Writes the layout OpenReadDownloadedFile expects: the HMAC of the whole contents,
			// then CR LF, then the contents, so with MD5 the contents start at byte 16 + 2 = 18.
			// The stream is rewound first because ComputeHash reads from the current position.
			using (var hmac = new HMACMD5(GetFileHMACKey(fileName))) {
				contents.Seek(0, SeekOrigin.Begin);
				var hash = hmac.ComputeHash(contents);
				var fullPath = Path.Combine(TempConfigsDir, Path.Combine(relativeToTempConfigsDirPath, fileName));
				using (var fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
					fileStream.Write(hash, 0, hash.Length);
					fileStream.WriteByte((byte)'\r');
					fileStream.WriteByte((byte)'\n');
					contents.WriteTo(fileStream);
				}
			}
		}

		/// <summary>
		/// Returns null both when the file is absent and when its hash fails. In either case, if
		/// the downloaded directory exists it is deleted, which also discards every other
		/// downloaded file.
		/// </summary>
		static Stream OpenDownloadedConfigFile(string fileName)
		{
			var result = OpenReadDownloadedFile(DownloadedConfigsDir, fileName);
			if (result == null && Directory.Exists(DownloadedConfigsDir)) {
				Lime.Logger.Write("Downloaded config file " + fileName + " has failed hash check");
				Directory.Delete(DownloadedConfigsDir, true);
			}
			return result;
		}

		static Stream OpenReadDownloadedFile(string downloadDir, string fileName)
		{
			var fullPath = Path.Combine(downloadDir, fileName);
			if (File.Exists(fullPath)) {
				using (var hmac = new HMACMD5(GetFileHMACKey(fileName))) {
					Stream stream = null;
					try {
						stream = File.Open(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
						// The header is the hash size in bytes plus two for CR LF. A short read or
						// a missing separator falls through to dispose and return null.
						var fileHash = new byte[hmac.HashSize / 8 + 2];
						if (stream.Read(fileHash, 0, fileHash.Length) == fileHash.Length && fileHash[fileHash.Length - 2] == '\r' && fileHash[fileHash.Length - 1] == '\n') {
							Array.Resize(ref fileHash, fileHash.Length - 2);
							// The hash covers only the bytes after the header. Seeking back leaves
							// the returned stream at the start of the contents.
							var position = stream.Position;
							var hashToCompare = hmac.ComputeHash(stream);
							stream.Seek(position, SeekOrigin.Begin);
							if (Toolbox.AreByteArraysEqual(fileHash, hashToCompare))
								return stream;
						} 
					} catch {
						// I/O errors are not turned into null: the stream is closed and the
						// exception propagates.
						stream?.Dispose();
						throw;
					}
					stream?.Dispose();
				}
			}
			return null;
		}

		public static int GetCurrentVersion()
		{
			// Uses the same order as other config reads, so a verified downloaded Version.txt wins
			// over the local and bundle copies.
			using (var stream = OpenConfigFileRead(VersionFile, false)) {
				return ReadInteger(stream);
			}
		}

		/// <summary>
		/// Reads only the first line. A null line, non-numeric text or a stream error is logged and
		/// yields -1.
		/// </summary>
		static int ReadInteger(Stream stream)
		{
			try {
				var reader = new StreamReader(stream);
				return int.Parse(reader.ReadLine());
			} catch (Exception e) {
				Lime.Logger.Write("Error parsing config version: {0}", e.Message);
			}
			return -1;
		}
	}
}
