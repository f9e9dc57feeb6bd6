// Stand-in for the game's server: the console start, `dotnet run --project stubs/GameServer -- --port N`.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>The port comes from --port, else the GAMESERVER_PORT setting, else a free one.</summary>
		public static void Main(string[] args)
		{
			var index = Array.IndexOf(args, "--port");
			var port = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1])
				: int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_PORT"), out var p) ? p : 0;
			using (var server = new Server(port)) {
				Console.WriteLine("Game server stand-in at " + server.Url + " (ServerConfig.ServerUrl); Ctrl+C stops it");
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
		}
	}
}
