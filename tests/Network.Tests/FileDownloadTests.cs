using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quarenia.Network;
using Quarenia.Network.RequestActions;
using Xunit;

public class FileDownloadTests
{
	private class Context : IRequestActionContext
	{
		public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
		public float Progress { set { } }
		public long AvailableSize { set { } }
		public long TotalSize { set { } }
	}

	[Fact]
	public async Task DownloadSucceedsAgainAfterTheConnectionBreaksMidBody()
	{
		// NetworkTests' setup gives DeviceInfo, whose storage holds the temp file.
		RuntimeHelpers.RunClassConstructor(typeof(NetworkTests).TypeHandle);
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		var gets = 0;
		_ = Task.Run(async () => {
			while (true) {
				var ctx = await listener.GetContextAsync();
				ctx.Response.ContentLength64 = 9;
				if (ctx.Request.HttpMethod == "HEAD") {
					ctx.Response.Close();
					continue;
				}
				// The first body breaks off after four of its nine bytes.
				var first = ++gets == 1;
				await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(first ? "file" : "file body"));
				if (first)
					ctx.Response.Abort();
				else
					ctx.Response.Close();
			}
		});
		var resultPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "file.bin");

		await Assert.ThrowsAnyAsync<IOException>(() => new FileDownloadHttpRequestAction(new Uri(url + "file"), false, resultPath).PerformRequest(new Context()));
		var (_, error) = await new FileDownloadHttpRequestAction(new Uri(url + "file"), false, resultPath).PerformRequest(new Context());

		Assert.Null(error);
		Assert.Equal("file body", File.ReadAllText(resultPath));
		listener.Stop();
	}
}
