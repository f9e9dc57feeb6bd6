/*
 * Defines what is exposed for a bundle: status flags, download progress and size, the assembled
 * asset bundle, and calls to activate, deactivate and install patches.
 */
using System;
using Lime;

namespace DlcBundles
{
	internal interface IBundleHolder
	{
		bool IsInstalling { get; }
		bool IsDownloading { get; }
		bool IsInitialized { get; }
		bool IsUpToDate { get; }
		bool WaitForInstall { get; }
		bool IsValid { get; }
		bool HasAnyPipelineError { get; }
		AssetBundle AssetBundle { get; }
		float Progress { get; }
		long TotalBytesToDownload { get; }
		void Activate();
		void Deactivate();
		void ApplyPatches();
	}
}
