/*
 * Starts an HttpListener on a free loopback port whose replies depend on the path and on how often
 * the path was hit. It sets up device info and the network with a checker that reports an online
 * network. Each test sends requests through NetworkManager and awaits them through Done, which
 * completes from the request's Changed event. Hit counts live for the whole run, so each test
 * keeps to its own paths to get predictable "ok N" bodies.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Quarenia.Common.Initializer;
using Quarenia.DeviceInfo;
using Quarenia.Network;
using Quarenia.Network.RequestActions;
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// Reports an available Wi-Fi network, so the manager sees the network as up.
	/// </summary>
	private class OnlineChecker : INetworkConnectionChecker
	{
		public bool GetIsNetworkAvailable() => true;
		public NetworkConnectionType GetConnectionType() => NetworkConnectionType.Wifi;
	}

	private static readonly string Url;
	/// <summary>
	/// Keyed by path plus HTTP method, for example "/flakyGET", and counts across the whole test
	/// run.
	/// </summary>
	private static readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();

	static NetworkTests()
	{
		// One second, so the 3-second /slow reply ends in a client timeout.
		HttpRequestAction.HttpClient.Timeout = TimeSpan.FromSeconds(1);
		// Binding port 0 lets the system pick a free port; the probe is stopped so HttpListener
		// can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		// Accepts forever on a pool thread; each request is served on its own task, so /slow does
		// not hold up the others.
		Task.Run(async () => {
			while (true) {
				var ctx = await listener.GetContextAsync();
				_ = Task.Run(() => Serve(ctx));
			}
		});

		QuareniaInitializer.Instance.DeviceInfo(new DummyDeviceInfoImplementation());
		QuareniaInitializer.Instance.Network(new NetworkEnvironment(), new OnlineChecker(), new SimpleRuntimeCacheStrategy());
		// Reads Status once, so NetworkManager.Instance is first reached here, after the
		// initializer calls above.
		_ = NetworkManager.Instance.Status;
	}

	private static async Task Serve(HttpListenerContext ctx)
	{
		var path = ctx.Request.Url.AbsolutePath;
		// AddOrUpdate returns the new count: 1 on a path's first hit, then 2, and so on.
		var hit = Hits.AddOrUpdate(path + ctx.Request.HttpMethod, 1, (_, n) => n + 1);
		var body = path switch {
			"/echo" => ctx.Request.HttpMethod + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd(),
			"/500" => "boom",
			"/text" => "abc",
			"/file" or "/broken" => "file body",
			_ => "ok " + hit,
		};
		// /500 always fails; /flaky answers 503 on its first hit and 200 afterwards.
		ctx.Response.StatusCode = path == "/500" ? 500 : path == "/flaky" && hit == 1 ? 503 : 200;
		if (path == "/slow")
			await Task.Delay(3000);
		// Writing to a client that has already given up, as on /slow, throws; the exception is
		// swallowed.
		try {
			var bytes = Encoding.UTF8.GetBytes(body);
			// The full length is announced, so the four-byte write on /broken leaves the body
			// short of the nine bytes promised.
			ctx.Response.ContentLength64 = bytes.Length;
			if (path == "/broken" && ctx.Request.HttpMethod == "GET" && hit == 1) {
				// The first body breaks off after four of its nine bytes.
				await ctx.Response.OutputStream.WriteAsync(bytes, 0, 4);
				ctx.Response.Abort();
				return;
			}
			// HEAD gets the headers and length with no body.
			if (ctx.Request.HttpMethod != "HEAD")
				await ctx.Response.OutputStream.WriteAsync(bytes);
			ctx.Response.Close();
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Builds an action for Url + path with no other settings and waits on it through Done.
	/// </summary>
	private static Task<NetworkRequest<T>> Run<T>(string path, IResponseHandler<T> handler, RequestParams requestParams, bool untilResponse = false)
	{
		var action = HttpRequestActionBuilder.Create().SetUrl(Url + path).Build();
		return Done(NetworkManager.Instance.ExecuteRequest(action, handler, requestParams), untilResponse);
	}

	/// <summary>
	/// Completes on a response, or on an error unless untilResponse is set. With untilResponse set,
	/// errors such as a retried 503 are passed over. Continuations run asynchronously, so test code
	/// does not run inside the Changed handler. After 10 seconds the task fails instead of hanging.
	/// </summary>
	private static Task<NetworkRequest<T>> Done<T>(NetworkRequest<T> request, bool untilResponse = false)
	{
		var done = new TaskCompletionSource<NetworkRequest<T>>(TaskCreationOptions.RunContinuationsAsynchronously);
		request.Changed += r => {
			if (r.IsResponseAvailable || (r.Error != null && !untilResponse))
				done.TrySetResult(r);
		};
		return done.Task.WaitAsync(TimeSpan.FromSeconds(10));
	}

	/// <summary>
	/// No batching and no caching, with an optional repeat strategy.
	/// </summary>
	private static RequestParams NoBatch(IRepeatRequestStrategy repeat = null) =>
		new RequestParams(BatchingType.NoBatch, CachingType.NoCache, null, ClearMethod.GCAfterComplete, repeat);

	[Fact]
	public async Task PostRoundTrip()
	{
		var action = HttpRequestActionBuilder.Create().SetUrl(Url + "echo").SetRequestType(HttpRequestType.Post).SetJsonContent("{\"a\":1}").Build();
		var request = await Done(NetworkManager.Instance.ExecuteRequest(action, new StringResponseHandler(), NoBatch()));

		Assert.Null(request.Error);
		Assert.Equal("POST {\"a\":1}", request.Response);
		Assert.True(request.IsCompeteSuccessful);
	}

	[Fact]
	public async Task ErrorPaths()
	{
		// Parses the body as an int, so any non-numeric body fails in the handler.
		var parseInt = new CustomResponseHandler<int>(data => (int.Parse(Encoding.UTF8.GetString(data)), null));

		// A 500 is turned into an HttpNetworkError whose message is the reply body.
		var serverError = Assert.IsType<HttpNetworkError>((await Run("500", parseInt, NoBatch())).Error);
		Assert.Equal(HttpStatusCode.InternalServerError, serverError.ErrorCode);
		Assert.Equal("boom", serverError.Message);

		// The 3-second delay outlasts the 1-second client timeout, so the error wraps a
		// cancellation.
		var timeout = Assert.IsType<NetworkExceptionError>((await Run("slow", parseInt, NoBatch())).Error);
		Assert.IsAssignableFrom<OperationCanceledException>(timeout.InnerException);

		// "abc" fails int.Parse, so no response is available and the error wraps the
		// FormatException.
		var badResponse = await Run("text", parseInt, NoBatch());
		Assert.False(badResponse.IsResponseAvailable);
		Assert.IsType<FormatException>(Assert.IsType<NetworkExceptionError>(badResponse.Error).InnerException);
	}

	[Fact]
	public async Task RepeatsUntilSuccessAfterRetryableError()
	{
		// The first hit gets a 503; the repeat 50 ms later is the second hit, so the body is "ok
		// 2".
		var request = await Run("flaky", new StringResponseHandler(), NoBatch(RepeatRequestStrategies.FixedInterval(true, TimeSpan.FromMilliseconds(50))), untilResponse: true);

		Assert.Null(request.Error);
		Assert.Equal("ok 2", request.Response);
	}

	[Fact]
	public async Task BatchSharesOneCallThenServesFromCache()
	{
		// Two batched requests started together share one server call and both read "ok 1". The
		// third is answered from cache, and only the unbatched, uncached request reaches the
		// server again, as hit 2.
		var requestParams = new RequestParams(BatchingType.Batch, CachingType.MissingUpdate, null);
		var first = Run("shared", new StringResponseHandler(), requestParams);
		var second = Run("shared", new StringResponseHandler(), requestParams);
		Assert.Equal("ok 1", (await first).Response);
		Assert.Equal("ok 1", (await second).Response);

		var cached = await Run("shared", new StringResponseHandler(), requestParams);
		Assert.True(cached.IsResponseByCache);
		Assert.Equal("ok 1", cached.Response);
		Assert.Equal("ok 2", (await Run("shared", new StringResponseHandler(), NoBatch())).Response);
	}

	[Fact]
	public async Task FileDownloadReplacesResultFile()
	{
		var resultPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");
		Directory.CreateDirectory(Path.GetDirectoryName(resultPath));
		// Stale content proves the download replaces the file rather than leaving it.
		File.WriteAllText(resultPath, "stale");
		var action = new FileDownloadHttpRequestAction(new Uri(Url + "file"), false, resultPath);

		var request = await Done(NetworkManager.Instance.ExecuteRequest(action, new StringResponseHandler(), NoBatch()));

		Assert.Equal(resultPath, request.Response);
		Assert.Equal("file body", File.ReadAllText(resultPath));
	}

	[Fact]
	public async Task FileDownloadSucceedsAgainAfterTheConnectionBreaksMidBody()
	{
		var resultPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");

		// The first GET of /broken is aborted after four bytes and ends in an error. The second is
		// hit 2 and gets the full body.
		var broken = await Done(NetworkManager.Instance.ExecuteRequest(new FileDownloadHttpRequestAction(new Uri(Url + "broken"), false, resultPath), new StringResponseHandler(), NoBatch()));
		Assert.NotNull(broken.Error);
		var request = await Done(NetworkManager.Instance.ExecuteRequest(new FileDownloadHttpRequestAction(new Uri(Url + "broken"), false, resultPath), new StringResponseHandler(), NoBatch()));

		Assert.Null(request.Error);
		Assert.Equal("file body", File.ReadAllText(resultPath));
	}
}
