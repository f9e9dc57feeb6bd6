// Test helper: starts the game as the host stand-in does, with an empty data folder, either in this test
// process (once: the game's singletons live for the process) or as the host program in a child process.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AndroidHost;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Match3.Game;

public static class GameRun
{
	private static readonly Lazy<Host> started = new Lazy<Host>(() => Start(NewHome()));
	private static IDisposable turn;
	private static GameServer.Server server;

	/// <summary>
	/// The game started in this process, its first activity shown, driven from the calling thread as
	/// the host drives it from its main thread. It runs until the process ends.
	/// </summary>
	public static Host Started
	{
		get {
			Lime.Application.MainThread = Thread.CurrentThread;
			return started.Value;
		}
	}

	/// <summary>An empty folder for HOME: the game keeps its storages under ~/.local/share/Sample Studio.</summary>
	public static string NewHome() => Directory.CreateTempSubdirectory("robot-home-").FullName;

	/// <summary>The first screen the game opens (RobotGame's LocalStorage.GameStartMode), set before a start.</summary>
	public static void SetGameStartMode(string home, int mode)
	{
		var folder = Path.Combine(home, ".local", "share", "Sample Studio");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "LocalUnsafeStorage.json"),
			"{\"Members\": {\"Robot.Layer4.Common.RobotGame+LocalStorage\": {\"class\": \"Robot.Layer4.Common.RobotGame+LocalStorage, 046_RobotLayer4Common\", \"GameStartMode\": " + mode + "}}}");
	}

	/// <summary>
	/// The game's server setting names one port on this machine, so the runs of all test processes take
	/// turns: the turn is a lock on a file, freed when it is disposed or its process ends.
	/// </summary>
	public static IDisposable ServerTurn()
	{
		var path = Path.Combine(Path.GetTempPath(), "robot-game-server.lock");
		while (true) {
			try {
				return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			} catch (IOException) {
				Thread.Sleep(200);
			}
		}
	}

	/// <summary>Runs frames of the game started in this process until the condition holds (at most about ten seconds).</summary>
	public static bool Until(Func<bool> condition, Action eachFrame = null)
	{
		for (var i = 0; i < 600 && !condition(); i++) {
			eachFrame?.Invoke();
			Started.Frame(1 / 60f);
			Thread.Sleep(15);
		}
		return condition();
	}

	/// <summary>A swipe on the board from one cell to its neighbour, passed to the host as touches.</summary>
	public static void Swipe(PlayBoard board, Lime.IntVector2 from, Lime.IntVector2 to)
	{
		Lime.Vector2 Cell(Lime.IntVector2 cell) => board.Frame.LocalToWorldTransform.TransformVector(board.CellCenter(cell));
		Started.TouchDown(Cell(from));
		Started.Frame(1 / 60f);
		Started.TouchMove(Cell(to));
		Started.Frame(1 / 60f);
		Started.TouchUp();
		Started.Frame(1 / 60f);
	}

	/// <summary>Starts the game in this process as the host does, and runs frames until its first activity is shown.</summary>
	public static Host Start(string home)
	{
		Environment.SetEnvironmentVariable("HOME", home);
		turn = ServerTurn();
		server = new GameServer.Server(ServerSetting.Port());
		var host = new Host();
		host.Create();
		for (var i = 0; i < 600 && ActivityManager.Instance?.GetActivity() == null; i++)
			host.Frame(1 / 60f);
		return host;
	}

	/// <summary>Runs the host program with HOME at <paramref name="home"/>, gives it <paramref name="input"/> lines and returns its exit code and output.</summary>
	public static (int ExitCode, string Output) RunHost(string home, int frames, params string[] input)
	{
		// The game started in this process holds the server's port and turn until the process ends.
		if (started.IsValueCreated)
			throw new InvalidOperationException("The game runs in this test process: run the host program from another test project");
		using var turn = ServerTurn();
		var info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		info.ArgumentList.Add(typeof(Host).Assembly.Location);
		info.ArgumentList.Add("--frames");
		info.ArgumentList.Add(frames.ToString());
		info.Environment["HOME"] = home;
		using var process = Process.Start(info);
		var output = process.StandardOutput.ReadToEndAsync();
		var error = process.StandardError.ReadToEndAsync();
		foreach (var line in input)
			process.StandardInput.WriteLine(line);
		process.StandardInput.Close();
		process.WaitForExit();
		return (process.ExitCode, output.Result + error.Result);
	}
}
