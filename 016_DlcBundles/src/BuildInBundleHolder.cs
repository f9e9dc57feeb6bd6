/*
 * Presents a bundle shipped inside the application as a holder that reports itself initialized, up
 * to date, fully downloaded and never installing. Only IsValid and AssetBundle change, following
 * Activate and Deactivate.
 */
using Lime;

namespace DlcBundles
{
	class BuildInBundleHolder : IBundleHolder
	{
		private readonly string path;
		private readonly string assembly;
		private PackedAssetBundle bundle;
		public bool IsInitialized => true;
		public bool IsUpToDate => true;
		public bool IsValid => bundle != null;
		public bool HasAnyPipelineError => false;
		public AssetBundle AssetBundle => bundle;
		public float Progress => 1;
		public long TotalBytesToDownload => 0;
		public bool IsInstalling => false;
		public bool IsDownloading => false;
		public bool WaitForInstall => false;

		public BuildInBundleHolder(string path, string assembly)
		{
			this.path = path;
			this.assembly = assembly;
		}

		public void Activate()
		{
			// Repeated Activate calls keep the bundle that is already open.
			if (bundle == null) {
				bundle = assembly == null ? new PackedAssetBundle(path) : new PackedAssetBundle(path, assembly);
			}
		}

		public void Deactivate()
		{
			(bundle as AssetBundle)?.Dispose();
			// Clearing the field lets a later Activate open the file again.
			bundle = null;
		}

		public void ApplyPatches()
		{
		}
	}
}
