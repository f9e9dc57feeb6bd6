/*
 * Serves downloadable content bundles. DlcBundleManager.Initialize must run first, because
 * DlcBundle reads DlcBundleManager.Instance in its constructor; GetBundle then creates and caches
 * one DlcBundle per Id. Each DlcBundle combines an optional built-in holder with a "shared" and an
 * app-version-keyed downloadable holder, and its polled bundle-info JSON feeds the branch holder
 * and, through a second request, the shared holder. Holder events drive State, Progress and
 * Changed, and Attach stacks the holders' asset bundles into one aggregate. BundleDownloader
 * fetches patch files one at a time, and Utils.GetPatches picks the patch chain with the smallest
 * total size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Single = System.Single;
using AssetBundle = Lime.AssetBundle;
using PackedAssetBundle = Lime.PackedAssetBundle;
using AggregateAssetBundle = Lime.AggregateAssetBundle;
using Path = System.IO.Path;
using Exception = System.Exception;
using Quarenia.Network;
using Quarenia.Network.RequestActions;
using Yuzu;
using Yuzu.Json;
using Lime;

namespace DlcBundles
{
	/// <summary>
	/// Settings for one bundle. GetBundle caches bundles by Id, so a later config with an Id
	/// already seen returns the existing bundle and its own settings are ignored.
	/// </summary>
	public class BundleConfig
	{
		public string Id { get; set; }
		/// <summary>
		/// When false, no built-in holder is made, and both downloadable holders start at version
		/// -1 instead of the configured version info.
		/// </summary>
		public bool CheckBuildIn { get; set; } = true;
		public PatchInstallMethod PatchInstallLogic { get; set; } = PatchInstallMethod.WhenDetached;
		public bool InstallPatchesAsync { get; set; } = true;
		public ReaderWriterLockSlim ReadWriteLock { get; set; }
		public FileDownloadHttpRequestAction.IPreoccupation Preoccupation { get; set; }
		/// <summary>
		/// Interval given to the fixed-interval repeat strategy of the bundle-info request.
		/// </summary>
		public TimeSpan BundleCheckPeriod { get; set; } = TimeSpan.FromMinutes(5);
	}

	/// <summary>
	/// Downloads a fixed list of patch files strictly in sequence. Each completed request stores
	/// its response in the matching Item and starts the next one; invalidateStateCallback(false)
	/// fires once the list is exhausted or cancelled.
	/// </summary>
	public class BundleDownloader
	{
		private readonly string serverUrl;
		private readonly Action<bool> invalidateStateCallback;
		private readonly bool resumeIfExists;
		private readonly bool useCache;
		private readonly FileDownloadHttpRequestAction.IPreoccupation preoccupation;

		private float progress;
		public float Progress
		{
			get { return progress; }
			private set
			{
				if (progress != value) {
					progress = value;
					ProgressChanged?.Invoke(progress);
				}
			}
		}
		public Item[] Items { get; }
		/// <summary>
		/// Index of the item being downloaded; it equals Items.Length once every item has a
		/// response.
		/// </summary>
		private int current;
		private NetworkRequest<string> currentPatchRequest;

		public bool HasBundlesToInstall => Items.Any(i => i.Result != null && !i.Installed);
		/// <summary>
		/// Only the request in flight is checked, so errors on earlier, already replaced requests
		/// are not reported here.
		/// </summary>
		public bool HasAnyPipelineError => currentPatchRequest?.Error != null;
		public event Action<float> ProgressChanged;
		public event Action Started;
		private readonly CancellationTokenSource cancellationToken = new CancellationTokenSource();

		public BundleDownloader(IEnumerable<BundleInfo.PatchInfo> bundlesToDownload, string serverUrl, Action<bool> invalidateStateCallback, bool resumeIfExists = true, bool useCache = true, FileDownloadHttpRequestAction.IPreoccupation preoccupation = null)
		{
			Items = bundlesToDownload.Select(b => new Item { PatchInfo = b }).ToArray();
			this.serverUrl = serverUrl;
			this.invalidateStateCallback = invalidateStateCallback;
			this.resumeIfExists = resumeIfExists;
			this.useCache = useCache;
			this.preoccupation = preoccupation;
		}

		public void Start() => InternalDownload();

		public void Cancel()
		{
			// Cancel calls the callback inline on the calling thread, while the normal completion
			// path posts it to the main thread.
			cancellationToken.Cancel();
			currentPatchRequest?.Dispose();
			invalidateStateCallback?.Invoke(false);
		}

		private void InternalDownload()
		{
			// Completion and cancellation share this branch, but only a completed run forces
			// Progress to 1.
			if (current >= Items.Length || cancellationToken.IsCancellationRequested) {
				if (!cancellationToken.IsCancellationRequested) {
					Progress = 1;
				}
				Application.InvokeOnMainThread(() => {
					invalidateStateCallback?.Invoke(false);
				});
			} else {
				Started?.Invoke();
				var item = Items[current];
				var serverRelatedUrl = GetServerRelatedUrl(item.PatchInfo.Path);
				// The file download may resume a partial file and is validated with
				// Utils.IntegrityCheck. It is neither batched nor cached, and is retried with
				// exponential backoff from one second.
				currentPatchRequest = NetworkManager.Instance.ExecuteRequest(new FileDownloadHttpRequestAction(new Uri(serverRelatedUrl), resumeIfExists, null, Utils.IntegrityCheck, null, preoccupation), new DownloadBundleResponseHandler(), new RequestParams(batchingType: BatchingType.NoBatch, cachingType: CachingType.NoCache, contextProvider: null, clearMethod: ClearMethod.GCAfterComplete, repeatStrategy: RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1))));
				currentPatchRequest.Changed += PatchRequest_Changed;
				// Handling the request once right away covers a request that is already complete
				// when the subscription is made.
				PatchRequest_Changed(currentPatchRequest);
			}
		}

		private void PatchRequest_Changed(NetworkRequest<string> req)
		{
			UpdateProgress();
			// An error leaves current unchanged, so the same item stays in flight under the repeat
			// strategy. A response nulled by DownloadBundleResponseHandler's integrity check is
			// stored as a null Result, which HasBundlesToInstall skips.
			if (req.Error == null && req.IsResponseAvailable) {
				Items[current].Result = req.Response;
				current++;
				InternalDownload();
			}
		}

		/// <summary>
		/// Path.Combine returns the second argument alone when it is rooted, dropping serverUrl.
		/// </summary>
		private string GetServerRelatedUrl(string localServerUrl) => Path.Combine(serverUrl, localServerUrl);

		/// <summary>
		/// Weights each item by its Size, and ResponseProgress is read as a percentage. Example:
		/// sizes 100 and 300, current = 1, request at 50 gives passed = 100 + 150 = 250 of 400, so
		/// Progress = 0.625.
		/// </summary>
		private void UpdateProgress()
		{
			long totalLength = 0, passed = 0;
			for (var i = 0; i < Items.Length; i++) {
				totalLength += Items[i].PatchInfo.Size;
				if (i < current)
					passed += Items[i].PatchInfo.Size;
				else if (i == current && currentPatchRequest != null)
					passed += (long) (Items[i].PatchInfo.Size * currentPatchRequest.ResponseProgress * 0.01f);
			}

			Progress = (float) passed / totalLength;
		}

		public class Item
		{
			/// <summary>
			/// Holds the string from DownloadBundleResponseHandler, which IntegrityCheck treats as
			/// a file path.
			/// </summary>
			public string Result { get; set; }
			public bool Installed { get; set; }
			public BundleInfo.PatchInfo PatchInfo { get; set; }
		}
	}

	/// <summary>
	/// Server-side description of a bundle, parsed with Utils.JsonDeserializer. It names an
	/// optional base bundle, the actual version and the patches, each leading from BaseVersion to
	/// CurrentVersion.
	/// </summary>
	public class BundleInfo
	{
		[YuzuAll(YuzuItemKind.Property | YuzuItemKind.Field)]
		public class BaseBundleInfo
		{
			[YuzuMember]
			public int RequiredVersion { get; set; }
			[YuzuMember]
			public string Path { get; set; }
		}

		/// <summary>
		/// One edge of the version graph in GetPatches. Size serves both as the path cost there and
		/// as the progress weight in BundleDownloader.
		/// </summary>
		public struct PatchInfo
		{
			[YuzuMember]
			public int BaseVersion { get; set; }
			[YuzuMember]
			public int CurrentVersion { get; set; }
			[YuzuMember]
			public string Path { get; set; }
			[YuzuMember]
			public long Size { get; set; }
			[YuzuMember]
			public string CommitHash { get; set; }
		}

		[YuzuMember]
		public BaseBundleInfo BaseBundle { get; set; }
		[YuzuMember]
		public bool IsActual { get; set; } = true;
		/// <summary>
		/// Default target for GetPatches; versions above it are never expanded during the search.
		/// </summary>
		[YuzuMember]
		public int ActualVersion { get; set; } = -1;
		[YuzuMember]
		public List<PatchInfo> Patches { get; } = new List<PatchInfo>();
	}

	public struct BundleVersionInfo
	{
		[YuzuMember]
		public int BaseVersion { get; set; }
		[YuzuMember]
		public int BranchVersion { get; set; }
	}

	public class DlcBundle
	{
		private readonly BuildInBundleHolder buildInBundleHolder;
		private readonly DownloadableBundleHolder branchBundleHolder;
		private readonly DownloadableBundleHolder sharedBundleHolder;
		private NetworkRequest<string> bundleInfoRequest;

		private AssetBundle bundle;
		private BundleStateType state;
		private bool isAttached;
		/// <summary>
		/// Holders in order: built-in (if any), shared, branch. This order sets the priority in
		/// UpdateState, and reversed it becomes the order of the aggregate built by Attach.
		/// </summary>
		private readonly List<IBundleHolder> bundleHolders = new List<IBundleHolder>();
		/// <summary>
		/// Shared-info requests that reported an error; each one is removed when it later completes
		/// successfully, which clears its part of HasAnyPipelineError.
		/// </summary>
		private readonly HashSet<INetworkRequest> brokenSharedBundleInfoRequests = new HashSet<INetworkRequest>();

		public BundleConfig Config { get; }
		public string Id => Config.Id;
		public BundleStateType State
		{
			get { return state; }
			private set
			{
				if (state != value) {
					state = value;
					Changed?.Invoke();
				}
			}
		}

		public bool HasAnyPipelineError =>
			bundleInfoRequest?.Error != null
			|| brokenSharedBundleInfoRequests.Count > 0
			|| bundleHolders.Any(holder => holder.HasAnyPipelineError);

		public long TotalBytesToDownload => bundleHolders.Sum(b => b.TotalBytesToDownload);

		private float progress;
		public float Progress
		{
			get { return progress; }
			private set
			{
				if (progress != value) {
					progress = value;
					ProgressChanged?.Invoke(progress);
				}
			}
		}
		public bool IsValid => bundleHolders.Any(holder => holder.IsValid);
		public BundleVersionInfo CurrentVersion { get; private set; }
		public BundleVersionInfo ServerVersion { get; private set; }

		public event Action<float> ProgressChanged;
		public event Action Changed;

		public DlcBundle(BundleConfig config)
		{
			Config = config;

			if (Config.CheckBuildIn && DlcBundleManager.Instance.Configuration.CheckBundleIsBuiltIn(Id, out var buildInPath, out var buildInAssembly)) {
				buildInBundleHolder = new BuildInBundleHolder(buildInPath, buildInAssembly);
				bundleHolders.Add(buildInBundleHolder);
			}

			var currentVersion = DlcBundleManager.Instance.Configuration.GetBundleVersionInfo(Config.Id);
			// The shared holder gets the configured base version only when a built-in copy exists,
			// otherwise -1.
			sharedBundleHolder = new DownloadableBundleHolder(config.Id, "shared", Config.PatchInstallLogic, config.ReadWriteLock, buildInBundleHolder == null ? -1 : currentVersion.BaseVersion, buildInBundleHolder == null ? -1 : currentVersion.BaseVersion, Config.InstallPatchesAsync, config.Preoccupation);
			sharedBundleHolder.Changed += UpdateState;
			sharedBundleHolder.ProgressChanged += UpdateProgress;
			sharedBundleHolder.ValidityChanged += UpdateValidity;
			bundleHolders.Add(sharedBundleHolder);

			var key = DlcBundleManager.Instance.Configuration.GetAppVersion();
			// Keying the branch holder by app version keeps branch content separate per
			// application version.
			branchBundleHolder = new DownloadableBundleHolder(config.Id, key, Config.PatchInstallLogic, config.ReadWriteLock, buildInBundleHolder == null ? -1 : currentVersion.BranchVersion, buildInBundleHolder == null ? -1 : currentVersion.BranchVersion, Config.InstallPatchesAsync, config.Preoccupation);
			branchBundleHolder.Changed += UpdateState;
			branchBundleHolder.ProgressChanged += UpdateProgress;
			branchBundleHolder.ValidityChanged += UpdateValidity;
			bundleHolders.Add(branchBundleHolder);

			// Without a NetworkManager yet, the first bundle-info request waits for its
			// Initialized event.
			if (NetworkManager.Instance != null) {
				CreateBundleInfoRequest();
			} else {
				NetworkManager.Initialized += CreateBundleInfoRequest;
			}

			// Computes an initial State before any holder has raised Changed.
			UpdateState();
		}

		public void StopDownload()
		{
			foreach (var h in bundleHolders) {
				if (h is DownloadableBundleHolder downloadHolder) {
					downloadHolder.StopDownload();
				}
			}
		}

		/// <summary>
		/// The first holder in list order that is not settled decides the state, and within one
		/// holder the checks run Initializing, Downloading, Installing, WaitForInstall, NeedUpdate.
		/// Example: when the shared holder is downloading and the branch holder is uninitialized,
		/// the state is Downloading.
		/// </summary>
		private void UpdateState()
		{
			// CurrentVersion is refreshed on every holder change, even when State stays the same.
			CurrentVersion = new BundleVersionInfo { BaseVersion = sharedBundleHolder.Version, BranchVersion = branchBundleHolder.Version };

			foreach (var holder in bundleHolders) {
				if (!holder.IsInitialized) {
					State = BundleStateType.Initializing;
					return;
				} else if (holder.IsDownloading) {
					State = BundleStateType.Downloading;
					return;
				} else if (holder.IsInstalling) {
					State = BundleStateType.Installing;
					return;
				} else if (holder.WaitForInstall) {
					State = BundleStateType.WaitForInstall;
					return;
				} else  if (!holder.IsUpToDate) {
					State = BundleStateType.NeedUpdate;
					return;
				}
			}

			State = BundleStateType.IsUpToDate;
		}

		private void UpdateValidity()
		{
			Changed?.Invoke();
		}

		/// <summary>
		/// Byte-weighted mean of holder progress, where holders with nothing to download count as
		/// finished. Example: 100 bytes at 0.5 and 300 bytes at 0.2 give 1 − 0.5·100/400 −
		/// 0.8·300/400 = 0.275.
		/// </summary>
		private void UpdateProgress()
		{
			var totalBytesToDownload = TotalBytesToDownload;
			var progress = 1f;
			if (TotalBytesToDownload > 0) {
				foreach (var holder in bundleHolders) {
					if (holder.TotalBytesToDownload > 0) {
						progress -= (1f - holder.Progress) * holder.TotalBytesToDownload / totalBytesToDownload;
					}
				}
			}

			Progress = progress;
		}

		/// <summary>
		/// Disposes any previous info request before issuing a batched, force-updated request with
		/// the app version as context. It combines a fixed interval of BundleCheckPeriod
		/// (untilSuccess false) with one-second exponential backoff.
		/// </summary>
		private void CreateBundleInfoRequest()
		{
			bundleInfoRequest?.Dispose();
			bundleInfoRequest = NetworkManager.Instance.ExecuteRequest(
				requestAction: HttpRequestActionBuilder.Create().SetUrl(DlcBundleManager.Instance.Configuration.GetPathToBundleInfo(Id)).Build(), 
				responseHandler: new StringResponseHandler(), 
				requestParams: new RequestParams(batchingType: BatchingType.Batch, 
					cachingType: CachingType.ForceUpdate, 
					contextProvider: DlcBundleManager.Instance.Configuration.GetAppVersion, 
					clearMethod: ClearMethod.GCAfterComplete, 
					repeatStrategy: new CompoundRepeatStrategy(RepeatRequestStrategies.FixedInterval(untilSuccess: false, Config.BundleCheckPeriod), RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1))))
			);

			bundleInfoRequest.Changed += BundleInfoRequest_Changed;
			// Handles a response that is already available without waiting for Changed.
			BundleInfoRequest_Changed(bundleInfoRequest);
		}

		/// <summary>
		/// Replaces only the bundle-info request; shared-info requests started earlier keep
		/// running.
		/// </summary>
		public void RecreateNetworkRequests()
		{
			CreateBundleInfoRequest();
		}

		public void InstallPatches()
		{
			foreach (var holder in bundleHolders) {
				holder.ApplyPatches();
			}
		}

		/// <summary>
		/// Returns true at once when already attached. Otherwise it activates every holder and
		/// aggregates those that produce a bundle, branch first after the reversal. With no bundle
		/// at all it returns false, but the holders stay activated.
		/// </summary>
		public bool Attach(AggregateAssetBundle parentBundle)
		{
			if (isAttached) {
				return true;
			}

			var sources = new List<AssetBundle>();
			foreach (var holder in bundleHolders) {
				holder.Activate();
				if (holder.AssetBundle != null) {
					sources.Add(holder.AssetBundle);
				}
			}

			if (sources.Any()) {
				sources.Reverse();
				bundle = new AggregateAssetBundle(sources.ToArray());
				parentBundle.Attach(bundle);

				isAttached = true;
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Detaches the aggregate from the parent before deactivating holders and disposing it. It
		/// reports true when nothing was attached.
		/// </summary>
		public bool Detach(AggregateAssetBundle parentBundle)
		{
			if (!isAttached) {
				return true;
			}

			if (bundle != null) {
				parentBundle.Detach(bundle);
				foreach (var holder in bundleHolders) {
					holder.Deactivate();
				}
				bundle.Dispose();
				isAttached = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only a complete, successful response is parsed. Example: ActualVersion 7 with no
		/// BaseBundle gives ServerVersion {BaseVersion 0, BranchVersion 7}. A parse failure is
		/// logged and leaves ServerVersion and the holders unchanged.
		/// </summary>
		private void BundleInfoRequest_Changed(NetworkRequest<string> req)
		{
			if (req.IsCompeteSuccessful) {
				try { 
					var bundleInfo = Utils.JsonDeserializer.FromString<BundleInfo>(req.Response);
					branchBundleHolder.BundleInfo = bundleInfo;
					var updatedVersion = new BundleVersionInfo { BranchVersion = bundleInfo.ActualVersion };
					if (bundleInfo.BaseBundle != null) {
						updatedVersion.BaseVersion = bundleInfo.BaseBundle.RequiredVersion;
						UpdateSharedBundleInfo(bundleInfo.BaseBundle);
					}
					ServerVersion = updatedVersion;
				} catch (Exception e) {
					Debug.Write(e.Message);
				}
			}
		}

		/// <summary>
		/// Forces the shared holder's actual version before its info arrives. Each call starts a
		/// fresh request that no field keeps, so CreateBundleInfoRequest never disposes it.
		/// </summary>
		private void UpdateSharedBundleInfo(BundleInfo.BaseBundleInfo baseBundleInfo)
		{
			sharedBundleHolder.ForceActualVersion(baseBundleInfo.RequiredVersion);

			var serverRelatedUrl = Path.Combine(DlcBundleManager.Instance.Configuration.GetServerUrl(), baseBundleInfo.Path);
			NetworkManager.Instance.ExecuteRequest(
				requestAction: HttpRequestActionBuilder.Create().SetUrl(serverRelatedUrl).Build(),
				responseHandler: new StringResponseHandler(),
				requestParams: new RequestParams(batchingType: BatchingType.BatchForceUpdate,
					cachingType: CachingType.ForceUpdate,
					contextProvider: DlcBundleManager.Instance.Configuration.GetAppVersion,
					clearMethod: ClearMethod.GCAfterComplete,
					repeatStrategy: RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1)))
			).Changed += (req) => {
				// A failed request is recorded and kept in the set until a later successful
				// completion removes it.
				if (req.Error != null) {
					brokenSharedBundleInfoRequests.Add(req);
					return;
				}

				if (req.IsCompeteSuccessful) {
					brokenSharedBundleInfoRequests.Remove(req);
					try {
						var bundleInfo = Utils.JsonDeserializer.FromString<BundleInfo>(req.Response);
						sharedBundleHolder.BundleInfo = bundleInfo;
					} catch (Exception e) {
						Debug.Write(e.Message);
					}
				}
			};
		}
	}

	/// <summary>
	/// Initialize sets Instance once and throws on a second call; the public constructor alone
	/// leaves Instance unset.
	/// </summary>
	public class DlcBundleManager
	{
		private readonly Dictionary<string, DlcBundle> bundles = new Dictionary<string, DlcBundle>();

		public static DlcBundleManager Instance { get; private set; }
		public IDlcBundleManagerConfiguration Configuration { get; }

		public DlcBundleManager(IDlcBundleManagerConfiguration configuration)
		{
			Configuration = configuration;
		}

		public DlcBundle GetBundle(BundleConfig config)
		{
			// Bundles are created lazily and reused by Id for the manager's lifetime.
			if (!bundles.TryGetValue(config.Id, out var bundle)) {
				bundle = new DlcBundle(config);
				bundles[config.Id] = bundle;
			}

			return bundle;
		}

		public static void Initialize(IDlcBundleManagerConfiguration configuration)
		{
			if (Instance !=  null) {
				throw new InvalidOperationException($"{nameof(DlcBundleManager)} already initialized");
			}

			Instance = new DlcBundleManager(configuration);
		}
	}

	/// <summary>
	/// Replaces a response path that fails the integrity check with null, and always reports a null
	/// error, whatever the base handler returned.
	/// </summary>
	public class DownloadBundleResponseHandler : StringResponseHandler
	{
		public override (string value, INetworkError error) HandleResponse(byte[] data)
		{
			var (value, networkerror) = base.HandleResponse(data);
			return (Utils.IntegrityCheck(value) ? value : null, null);
		}
	}

	public static class Utils
	{
		public static readonly JsonSerializer JsonSerializer;
		public static readonly JsonDeserializer JsonDeserializer;

		public static bool IntegrityCheck(string path)
		{
			// Requires an existing file that PackedAssetBundle does not report as corrupted.
			return File.Exists(path) && !PackedAssetBundle.IsBundleCorrupted(path);
		}

		/// <summary>
		/// The serializer and deserializer share identical options, so files written by one read
		/// back with the other.
		/// </summary>
		static Utils()
		{
			JsonSerializer = new JsonSerializer { Options = new CommonOptions {
				TagMode = TagMode.Aliases,
				AllowEmptyTypes = true,
				CheckForEmptyCollections = true,
				AllowUnknownFields = true
			}, JsonOptions = new JsonSerializeOptions {
				ArrayLengthPrefix = false,
				Indent = "\t",
				FieldSeparator = "\n",
				Unordered = true,
				MaxOnelineFields = 8,
				BOM = true
			}};
			JsonDeserializer = new JsonDeserializer { Options = new CommonOptions {
				TagMode = TagMode.Aliases,
				AllowEmptyTypes = true,
				CheckForEmptyCollections = true,
				AllowUnknownFields = true
			}, JsonOptions = new JsonSerializeOptions {
				ArrayLengthPrefix = false,
				Indent = "\t",
				FieldSeparator = "\n",
				Unordered = true,
				MaxOnelineFields = 8,
				BOM = true
			}};
		}

		/// <summary>
		/// Both arguments must parse as absolute URIs, or the Uri constructor throws; the result is
		/// a URI-style relative path.
		/// </summary>
		public static string GetRelativePath(string relativeTo, string path)
		{
			var relativeTo_uri = new Uri(relativeTo);
			var path_uri = new Uri(path);

			return relativeTo_uri.MakeRelativeUri(path_uri).OriginalString;
		}

		/// <summary>
		/// Shortest path over versions with patch size as cost. It starts from fromVersion or the
		/// lowest base version, then walks back from targetVersion or ActualVersion and returns
		/// patches in apply order. The list is empty when there are no patches or the target is
		/// unreachable or equals the start.
		/// </summary>
		public static List<BundleInfo.PatchInfo> GetPatches(BundleInfo bundleInfo, int? fromVersion = null, int? targetVersion = null)
		{
			var graph = new Dictionary<int, Node>();
			foreach (var patch in bundleInfo.Patches) {
				if (!graph.ContainsKey(patch.BaseVersion)) {
					graph[patch.BaseVersion] = new Node();
				}
				graph[patch.BaseVersion].Edges.Add((patch.Size, patch));
			}
			if (!graph.Keys.Any()) {
				return new List<BundleInfo.PatchInfo>();
			}

			// fromVersion must be the base of some patch, because otherwise graph[current] below
			// throws KeyNotFoundException.
			var start = fromVersion ?? graph.Keys.Min();
			for (var queue = new HashSet<int> { start }; queue.Count > 0;) {
				// Versions are taken in set order, not by cost; correctness rests on re-queueing a
				// version whenever its cost drops.
				var current = queue.First();
				var res = graph[current];
				foreach (var e in res.Edges) {
					var target = e.Info.CurrentVersion;
					if (!graph.TryGetValue(target, out var targetRes)) {
						graph[target] = targetRes = new Node();
					}

					// Example: patches 1->2 (size 10), 2->3 (size 5) and 1->3 (size 20) give
					// version 3 a cost of 15 through version 2, so the chain 1->2->3 is kept over
					// the 20-byte direct patch.
					// The start version costs nothing, so no patch back to it is recorded.
					var length = (res.Result?.length ?? 0) + e.Info.Size;
					// Only a strictly smaller total replaces a recorded route, so among equal-cost
					// routes the first found wins. Versions above ActualVersion still get a route
					// but are not expanded.
					if (target != start && (targetRes.Result == null || targetRes.Result.Value.length > length)) {
						targetRes.Result = (length, e.Info);

						// Only a version reached first or again by a cheaper route is queued, so later
						// patches are re-relaxed from its new cost.
						if (target <= bundleInfo.ActualVersion) {
							queue.Add(target);
						}
					}
				}
				// Removing after the edge loop means a version re-added during its own processing
				// is dropped.
				queue.Remove(current);
			}

			var allPatches = new List<BundleInfo.PatchInfo>();
			// The walk ends at a version without a recorded patch, which is the start version.
			for (var currentVersion = targetVersion ?? bundleInfo.ActualVersion; graph.TryGetValue(currentVersion, out var info) && info.Result != null;) {
				allPatches.Add(info.Result.Value.Info);
				// Stops on a patch whose base equals the current version, which would otherwise
				// loop forever.
				if (info.Result.Value.Info.BaseVersion == currentVersion) {
					break;
				}
				currentVersion = info.Result.Value.Info.BaseVersion;
			}
			allPatches.Reverse();
			return allPatches;
		}

		private class Node
		{
			/// <summary>
			/// Edges are the patches leaving this version. Result holds the best total size found
			/// so far and the last patch on that route.
			/// </summary>
			public readonly List<(long Weight, BundleInfo.PatchInfo Info)> Edges = new List<(long Weight, BundleInfo.PatchInfo)>();
			public (long length, BundleInfo.PatchInfo Info)? Result { get; set; }
		}
	}
}
