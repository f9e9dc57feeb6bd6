/*
 * Keeps one downloadable asset bundle in a local file and, while active, exposes it through an
 * aggregate bundle. The installed version is read from that file's manifest. Whenever the target
 * version, taken from server info or a forced value, is higher, InvalidateState either installs
 * patches already downloaded or starts a BundleDownloader for the missing ones. Installing copies
 * a base file when none exists, then applies the remaining patches in order under the shared write
 * lock. The live bundle is detached during the install and reattached afterwards. The Changed,
 * ValidityChanged and ProgressChanged events report these transitions.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Quarenia.Network.RequestActions;
using Lime;
using Path = System.IO.Path;
using Task = System.Threading.Tasks.Task;

namespace DlcBundles
{
	internal class DownloadableBundleHolder : IBundleHolder
	{
		private readonly string localPath;
		private readonly PatchInstallMethod patchInstallMethod;
		private readonly int baseVersion;
		private readonly int minRequiredVersion;
		private readonly bool installPatchesAsync;
		private readonly ReaderWriterLockSlim readWriteLock;
		private readonly FileDownloadHttpRequestAction.IPreoccupation preoccupation;
		private AggregateAssetBundle aggregatedBundle = new AggregateAssetBundle();
		private int? forcedActualVersion;
		private BundleInfo bundleInfo;
		private PackedAssetBundle bundle;
		private bool downloading;
		private BundleDownloader bundleDownloader;
		private float progress;
		private bool installing;

		public BundleInfo BundleInfo
		{
			get => bundleInfo;
			set
			{
				// This is a reference comparison, so assigning the same instance again does not
				// re-evaluate state, but a different equal object does.
				if ((object)bundleInfo == (object)value) return;
				bundleInfo = value;
				InvalidateState();
			}
		}

		public int Version { get; set; }
		/// <summary>
		/// A forced version overrides the server info; with neither, the target is 0.
		/// </summary>
		public int ActualVersion => forcedActualVersion ?? (bundleInfo?.ActualVersion ?? 0);
		public event Action ValidityChanged;
		public event Action ProgressChanged;
		public event Action Changed;

		public float Progress
		{
			get => progress;
			private set
			{
				if (progress == value) return;
				progress = value;
				ProgressChanged?.Invoke();
			}
		}

		public long TotalBytesToDownload
		{
			get
			{
				if (bundleDownloader != null) {
					// The total covers every patch in the current downloader, including ones
					// already fetched or installed.
					return bundleDownloader.Items.Sum(i => i.PatchInfo.Size);
				} else {
					return 0;
				}
			}
		}

		public bool IsUpToDate => Version >= ActualVersion;

		public bool IsActive { get; private set; }
		public bool IsValid { get; private set; }
		public bool IsInitialized => bundleInfo != null;
		public bool IsInstalling => installing;
		public bool IsDownloading => downloading;
		public bool HasAnyPipelineError => bundleDownloader?.HasAnyPipelineError == true;

		public AssetBundle AssetBundle => aggregatedBundle;

		public bool WaitForInstall => bundleDownloader?.HasBundlesToInstall == true;

		public DownloadableBundleHolder(
			string bundleId,
			string pathSuffix, 
			PatchInstallMethod patchInstallMethod,
			ReaderWriterLockSlim readWriteLock,
			int baseVersion = -1,
			int minRequiredVersion = -1,
			bool installPatchesAsync = true,
			FileDownloadHttpRequestAction.IPreoccupation preoccupation = null)
		{
			this.patchInstallMethod = patchInstallMethod;
			this.baseVersion = baseVersion;
			this.minRequiredVersion = minRequiredVersion;
			this.installPatchesAsync = installPatchesAsync;
			this.readWriteLock = readWriteLock;
			this.preoccupation = preoccupation;
			// For example, storage path S, suffix "dlc" and id "Main" give S/Bundles/dlc/Main, a
			// single packed file.
			localPath = Path.Combine(DlcBundleManager.Instance.Configuration.GetLocalBundleStoragePath(), "Bundles", pathSuffix, bundleId);
			// Version is read before InvalidateState so that the first evaluation compares against
			// the version on disk.
			Version = GetVersionFromBundle();
			InvalidateState();
		}

		public void Activate()
		{
			if (IsActive) return;
			IsActive = true;
			// A file that fails the integrity check is deleted, so the next install copies a fresh
			// base.
			if (bundle == null && File.Exists(localPath)) {
				if (Utils.IntegrityCheck(localPath)) {
					AttachBundle();
				} else {
					File.Delete(localPath);
				}
			}
			InvalidateState();
		}

		public void Deactivate()
		{
			if (!IsActive) return;
			if (bundle != null) {
				DetachBundle(true);
			}
			StopDownload();
			IsActive = false;
			InvalidateState();
		}

		public void ForceActualVersion(int version)
		{
			forcedActualVersion = version;
			InvalidateState();
		}

		public void StartDownloadIfNeeded()
		{
			if (IsUpToDate) return;
			if (bundleInfo == null) return;
			if (installing) return;
			if (bundleDownloader != null) return;
			// These are the patches taking Version to ActualVersion; if the list is empty, nothing
			// starts and bundleDownloader stays null.
			var patches = Utils.GetPatches(bundleInfo, Version, ActualVersion);
			if (patches.Any()) {
				downloading = true;
				bundleDownloader = new BundleDownloader(
					patches,
					DlcBundleManager.Instance.Configuration.GetServerUrl(),
					initiateDownload => {
						downloading = false;
						InvalidateState(initiateDownload: initiateDownload);
					}, true, true, preoccupation);
				// The downloader is already assigned here, so a StartDownloadIfNeeded reached
				// through InvalidateState returns early.
				InvalidateState();
				bundleDownloader.ProgressChanged += p => Progress = p;
				Progress = 0;
				bundleDownloader.Start();
			}
		}

		public void StopDownload()
		{
			bundleDownloader?.Cancel();
		}

		public void ApplyPatches()
		{
			if (installing) return;
			if (bundleDownloader == null) return;
			// If nothing is ready to install, a finished downloader is dropped so that a new one
			// can start; a running one is kept.
			if (!bundleDownloader.HasBundlesToInstall) {
				if (!downloading) {
					bundleDownloader = null;
				}
				return;
			}
			installing = true;
			InvalidateState();
			// The async path runs on a thread-pool task, so events raised from InstallPatches may
			// fire off the calling thread.
			if (installPatchesAsync) {
				Task.Run(InstallPatches);
			} else {
				InstallPatches();
			}
		}

		private void InvalidateState(bool riseChanged = true, bool initiateDownload = true)
		{
			if (Version < ActualVersion) {
				// Outside Manual mode, patches install automatically only while the bundle is
				// inactive, or at any time in Force mode.
				if (patchInstallMethod != PatchInstallMethod.Manual && (!IsActive || patchInstallMethod == PatchInstallMethod.Force)) {
					ApplyPatches();
				}
				if (IsActive && initiateDownload) {
					StartDownloadIfNeeded();
				}
			}
			if (riseChanged) {
				Changed?.Invoke();
			}
		}

		private void DetachBundle(bool isBecomeInvalid)
		{
			// This captures the old validity, so ValidityChanged fires only on an actual change.
			var validityChanged = IsValid;
			if (isBecomeInvalid) {
				IsValid = false;
			}
			aggregatedBundle.Detach(bundle);
			bundle?.Dispose();
			bundle = null;
			if (validityChanged != IsValid) {
				ValidityChanged?.Invoke();
			}
		}

		private void AttachBundle()
		{
			// The file stays open while attached, which is why installing detaches it first.
			bundle = new PackedAssetBundle(localPath, 0);
			aggregatedBundle.Attach(bundle);
			if (!IsValid) {
				IsValid = true;
				ValidityChanged?.Invoke();
			}
		}

		private void InstallPatches()
		{
			// The write lock keeps readers of the same lock out while the file changes; the lock
			// may be null.
			readWriteLock?.EnterWriteLock();

			try {
				if (IsActive) {
					// Passing false keeps IsValid true during the install, so listeners see no
					// validity change.
					DetachBundle(false);
				}

				try {
					var i = 0;
					// With no local file, the first downloaded item is copied in as the full base
					// rather than applied as a patch.
					if (!File.Exists(localPath) && (!File.Exists(localPath)))
					{
					
						Directory.CreateDirectory(Path.GetDirectoryName(localPath));
						File.Copy(bundleDownloader.Items[i].Result, localPath);
						bundleDownloader.Items[i].Installed = true;
						i++;
						Version = GetVersionFromBundle();
					}
					for (; i < bundleDownloader.Items.Length; i++) {
						if (!bundleDownloader.Items[i].Installed) {
							// An item without a downloaded result stops the loop; the later items
							// stay uninstalled.
							if (bundleDownloader.Items[i].Result == null) {
								break;
							}
							using (var b = new PackedAssetBundle(localPath, AssetBundleFlags.Writable)) {
								using (var patchBundle = new PackedAssetBundle(bundleDownloader.Items[i].Result, AssetBundleFlags.None)) {
									b.ApplyPatch(patchBundle);
								}
							}
							bundleDownloader.Items[i].Installed = true;
							// Version is reread after each patch, so after a failure it matches
							// the last patch applied.
							Version = GetVersionFromBundle();
						}
					}
				} catch (System.Exception exc) {
					// Any copy or patch error, such as a first item with no result, drops the
					// downloader, so the next InvalidateState starts a fresh download from the
					// current Version.
					bundleDownloader = null;
					Debug.Write("Install bundle error: " + exc.Message);
				}

				if (bundleDownloader != null) {
					// The downloader is dropped only once every item is installed; otherwise it is
					// kept for a later ApplyPatches.
					if (bundleDownloader.Items.All(item => item.Installed)) {
						bundleDownloader = null;
					}
				}
				installing = false;
				if (IsActive && File.Exists(localPath)) {
					AttachBundle();
				}
			} finally {
				readWriteLock?.ExitWriteLock();
				
			}
			// This runs outside the lock and re-evaluates, so remaining or newer patches can
			// download or install.
			InvalidateState();
		}

		private int? GetVersionFromBundle(PackedAssetBundle packedAssetBundle)
		{
			try {
				// A manifest without a bundle version counts as 0; a Lime error while reading it
				// gives null.
				return PackedAssetBundle.Manifest.Create(packedAssetBundle).BundleVersion ?? 0;
			} catch (Lime.Exception) {
				return null;
			}
		}
		
		private int GetVersionFromBundle()
		{
			if (!File.Exists(localPath)) {
				// With no file, baseVersion is returned, which is -1 by default, so a target of 0
				// or more counts as not up to date.
				return baseVersion;
			}
			int? result = null;
			if (bundle == null) {
				PackedAssetBundle packedAssetBundle;
				try {
					packedAssetBundle = new PackedAssetBundle(localPath, 0);
				} catch (Lime.Exception) {
					packedAssetBundle = null;
				}
				if (packedAssetBundle != null) {
					using (packedAssetBundle) {
						result = GetVersionFromBundle(packedAssetBundle);
					}
				} 
			} else {
				result = GetVersionFromBundle(bundle);
			}
			// For example, an unreadable file with baseVersion -1 gives 0, and manifest version 5
			// with baseVersion 7 gives 7.
			return Math.Max(result ?? 0, baseVersion);
		}
	}
}
