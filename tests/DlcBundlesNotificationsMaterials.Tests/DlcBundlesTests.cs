/*
 * Tests a DLC bundle manager against a local HTTP server that serves a branch info, a shared base
 * info and one zipped patch. The first test sets the main thread, device info and network before
 * `DlcBundleManager.Initialize`, then follows one bundle through server discovery, attaching and a
 * synchronous install. `WaitFor` drives the state changes by running queued main-thread actions.
 * The second test checks which patch chain is chosen, including when a cycle is present.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DlcBundles;
using Lime;
using Quarenia.Common.Initializer;
using Quarenia.DeviceInfo;
using Quarenia.Network;
using Xunit;

public class DlcBundlesTests
{
	private class Configuration : IDlcBundleManagerConfiguration
	{
		public string Url;
		/// <summary>
		/// A fresh GUID folder per configuration means each run starts with no installed bundle.
		/// </summary>
		public string Storage = Path.Combine(Path.GetTempPath(), "dlc-tests", Guid.NewGuid().ToString("N"));
		public string GetServerUrl() => Url;
		public string GetPathToBundleInfo(string bundleId) => Url + bundleId + ".Android.json";
		public string GetAppVersion() => "1.0";
		public string GetLocalBundleStoragePath() => Storage;
		/// <summary>
		/// Returning false means no bundle is built in, so "forest" must be downloaded.
		/// </summary>
		public bool CheckBundleIsBuiltIn(string bundleId, out string path, out string assemblyName)
		{
			path = assemblyName = null;
			return false;
		}
		public BundleVersionInfo GetBundleVersionInfo(string bundleId) => default;
	}

	private class OnlineChecker : INetworkConnectionChecker
	{
		public bool GetIsNetworkAvailable() => true;
		public NetworkConnectionType GetConnectionType() => NetworkConnectionType.Wifi;
	}

	private static byte[] Pack(int version, string text)
	{
		var stream = new MemoryStream();
		// `leaveOpen` keeps the memory stream usable after the archive is disposed. Disposing the
		// archive writes the zip's central directory before `ToArray` reads the bytes.
		using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
			using (var w = new StreamWriter(zip.CreateEntry("Manifest.json").Open()))
				w.Write("{\"BundleVersion\":" + version + "}");
			using (var w = new StreamWriter(zip.CreateEntry("Data/hello.txt").Open()))
				w.Write(text);
		}
		return stream.ToArray();
	}

	private static string StartServer()
	{
		// Binding to port 0 lets the system pick a free port. The probe is stopped so
		// `HttpListener` can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		var files = new System.Collections.Generic.Dictionary<string, byte[]> {
			// The branch info needs a base bundle, or the shared holder never gets its info.
			["/forest.Android.json"] = System.Text.Encoding.UTF8.GetBytes(
				"{\"BaseBundle\":{\"RequiredVersion\":-1,\"Path\":\"shared.json\"},\"ActualVersion\":1," +
				"\"Patches\":[{\"BaseVersion\":-1,\"CurrentVersion\":1,\"Path\":\"forest-1.pack\",\"Size\":100}]}"),
			["/shared.json"] = System.Text.Encoding.UTF8.GetBytes("{\"ActualVersion\":-1}"),
			["/forest-1.pack"] = Pack(1, "hello"),
		};
		System.Threading.Tasks.Task.Run(async () => {
			while (true) {
				var ctx = await listener.GetContextAsync();
				// Any path that is not in the table gets a 404 with an empty body.
				var found = files.TryGetValue(ctx.Request.Url.AbsolutePath, out var body);
				ctx.Response.StatusCode = found ? 200 : 404;
				ctx.Response.ContentLength64 = found ? body.Length : 0;
				// HEAD requests get only the status and length, which report the file's size
				// without sending it.
				if (found && ctx.Request.HttpMethod != "HEAD")
					await ctx.Response.OutputStream.WriteAsync(body);
				ctx.Response.Close();
			}
		});
		return url;
	}

	private static void WaitFor(Func<bool> condition)
	{
		var watch = Stopwatch.StartNew();
		// Bundle state changes are posted to the main thread, so each pass runs the pending
		// actions, for up to ten seconds.
		while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10)) {
			Application.ProcessPendingActions();
			Thread.Sleep(20);
		}
		Assert.True(condition());
	}

	[Fact]
	public void DownloadsAndInstallsBundleFromServer()
	{
		Application.MainThread = Thread.CurrentThread;
		QuareniaInitializer.Instance.DeviceInfo(new DummyDeviceInfoImplementation());
		QuareniaInitializer.Instance.Network(new NetworkEnvironment(), new OnlineChecker(), new SimpleRuntimeCacheStrategy());
		DlcBundleManager.Initialize(new Configuration { Url = StartServer() });
		// A second initialization throws, and the first configuration stays in effect.
		Assert.Throws<InvalidOperationException>(() => DlcBundleManager.Initialize(new Configuration()));

		var bundle = DlcBundleManager.Instance.GetBundle(new BundleConfig { Id = "forest", InstallPatchesAsync = false });
		// The same id returns the same instance, even when its config differs.
		Assert.Same(bundle, DlcBundleManager.Instance.GetBundle(new BundleConfig { Id = "forest" }));
		WaitFor(() => bundle.State == BundleStateType.NeedUpdate);
		Assert.Equal(1, bundle.ServerVersion.BranchVersion);

		var assets = new AggregateAssetBundle();
		Assert.True(bundle.Attach(assets));
		WaitFor(() => bundle.State == BundleStateType.WaitForInstall);
		// Until the patch is installed, the attached assets do not have the bundle's file.
		Assert.False(assets.FileExists("Data/hello.txt"));

		// `InstallPatchesAsync` is false, so the install finishes before the next line checks the
		// state.
		bundle.InstallPatches();
		Assert.Equal(BundleStateType.IsUpToDate, bundle.State);
		Assert.Equal(1, bundle.CurrentVersion.BranchVersion);
		Assert.True(bundle.IsValid);
		Assert.Equal("hello", System.Text.Encoding.UTF8.GetString(assets.ReadFile("Data/hello.txt")));
	}

	[Fact]
	public void PatchChainTakesFewestBytes()
	{
		var info = new BundleInfo { ActualVersion = 3 };
		info.Patches.Add(new BundleInfo.PatchInfo { BaseVersion = 1, CurrentVersion = 2, Size = 10, Path = "1-2" });
		info.Patches.Add(new BundleInfo.PatchInfo { BaseVersion = 2, CurrentVersion = 3, Size = 5, Path = "2-3" });
		info.Patches.Add(new BundleInfo.PatchInfo { BaseVersion = 1, CurrentVersion = 3, Size = 20, Path = "1-3" });

		// Starting from version 1, the chain 1-2 then 2-3 costs 10 + 5 = 15 bytes, which beats the
		// direct 1-3 patch at 20.
		Assert.Equal(new[] { "1-2", "2-3" }, Utils.GetPatches(info, 1).ConvertAll(p => p.Path));
		Assert.Equal(new[] { "2-3" }, Utils.GetPatches(info, 2).ConvertAll(p => p.Path));
		Assert.Empty(Utils.GetPatches(new BundleInfo()));

		// A downgrade patch back to an older version closes a cycle; the search still ends.
		info.Patches.Add(new BundleInfo.PatchInfo { BaseVersion = 3, CurrentVersion = 1, Size = 8, Path = "3-1" });
		// Running the search on a task with a five-second limit makes a looping search fail the
		// test instead of hanging it.
		var search = System.Threading.Tasks.Task.Run(() => Utils.GetPatches(info, 1));
		Assert.True(search.Wait(5000));
		Assert.Equal(new[] { "1-2", "2-3" }, search.Result.ConvertAll(p => p.Path));
	}
}
