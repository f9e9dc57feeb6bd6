// Stand-in for the Android host: the console start, `dotnet run --project stubs/AndroidHost -- [--frames N]`; stdin lines `back`, `pause`, `resume`, `quit`, `wait N`, and the touches `down X Y`, `move X Y`, `up`.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace AndroidHost
{
	public static class Program
	{
		private const float FrameDelta = 1 / 60f;

		/// <summary>
		/// Runs until `quit`, the end of stdin or, with --frames, that many frames. The game's server
		/// stand-in listens where the game's server setting points. The game's log reaches the console
		/// through the engine's logger, to which the game connects it (Log.ConnectBasicToLime).
		/// </summary>
		public static int Main(string[] args)
		{
			var frames = Option(args, "--frames");
			using (var server = new GameServer.Server(ServerSetting.Port())) {
				Console.WriteLine("Game server stand-in at " + server.Url);
				try {
					Run(frames);
				} catch (Exception e) {
					// The app dies as it would on a device, its stack trace in the log.
					Console.Error.WriteLine(e);
					return 1;
				}
			}
			return 0;
		}

		private static void Run(int? frames)
		{
			var commands = new ConcurrentQueue<string>();
			new Thread(() => {
				string line;
				while ((line = Console.ReadLine()) != null)
					commands.Enqueue(line.Trim());
				// Without a frame count the run ends with its input.
				if (frames == null)
					commands.Enqueue("quit");
			}) { IsBackground = true }.Start();

			var host = new Host();
			host.Create();
			var quit = false;
			var waiting = 0;
			while (!quit && (frames == null || host.Frames < frames)) {
				// A touch is seen by the frame that follows it, so the next line waits for the next frame.
				var touched = false;
				while (!touched && waiting == 0 && commands.TryDequeue(out var command)) {
					var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					switch (words.FirstOrDefault()) {
						case "back":
							host.BackPressed();
							break;
						case "pause":
							host.ToBackground();
							break;
						case "resume":
							host.ToForeground();
							break;
						case "quit":
							quit = true;
							break;
						case "down":
							host.TouchDown(Point(words));
							touched = true;
							break;
						case "move":
							host.TouchMove(Point(words));
							touched = true;
							break;
						case "up":
							host.TouchUp();
							touched = true;
							break;
						case "wait":
							waiting = int.Parse(words[1]);
							break;
					}
				}
				if (waiting > 0)
					waiting--;
				host.Frame(FrameDelta);
				Thread.Sleep(TimeSpan.FromSeconds(FrameDelta));
			}
			host.Destroy();
			Console.WriteLine($"Activity destroyed after {host.Frames} frames");
		}

		private static Lime.Vector2 Point(string[] words) =>
			new Lime.Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));

		private static int? Option(string[] args, string name)
		{
			var index = Array.IndexOf(args, name);
			return index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : null;
		}
	}
}
