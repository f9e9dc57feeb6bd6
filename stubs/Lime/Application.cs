// Stand-in for the Lime engine: application, window, input, log, audio switch and small helpers; no device behind them.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lime
{
	public static partial class Application
	{
		private static readonly object sync = new object();
		private static readonly List<Action> nextUpdate = new List<Action>();
		private static readonly List<Action> mainThread = new List<Action>();
		public static Thread MainThread { get; set; } = Thread.CurrentThread;
		public static Thread CurrentThread => Thread.CurrentThread;
		public static bool IsMain(Thread thread) => thread == MainThread;
		public static IWindow MainWindow { get; set; }
		public static PlatformId Platform => PlatformId.Android;

		public static void InvokeOnNextUpdate(Action action) { lock (sync) nextUpdate.Add(action); }

		public static void InvokeOnMainThread(Action action)
		{
			if (IsMain(CurrentThread)) {
				action();
				return;
			}
			lock (sync)
				mainThread.Add(action);
		}

		/// <summary>Runs what was queued for the next update and for the main thread (each frame runs them first).</summary>
		public static void ProcessPendingActions()
		{
			List<Action> actions;
			lock (sync) {
				actions = new List<Action>(mainThread);
				actions.AddRange(nextUpdate);
				mainThread.Clear();
				nextUpdate.Clear();
			}
			foreach (var a in actions)
				a();
		}

		public static IEnumerable<RenderingBackend> EnumerateSupportedRenderingBackends()
		{
			yield return RenderingBackend.OpenGLES2;
		}
	}

	public enum PlatformId
	{
		Win,
		Mac,
		iOS,
		Android,
	}

	public interface IWindow
	{
		WindowInput Input { get; }
		Vector2 ClientSize { get; }
		float PixelScale { get; }
		bool Active { get; }
		void Invalidate();
	}

	public partial class Window : IWindow
	{
		public static IWindow Current { get; set; }
		public WindowInput Input { get; } = new WindowInput();
		public Vector2 ClientSize { get; set; } = new Vector2(1024, 768);
		public float PixelScale { get; set; } = 1;
		public bool Active { get; set; } = true;
		/// <summary>
		/// In this stub, Invalidate does nothing, because there is nothing to redraw; the engine's
		/// window asks for a new frame to be drawn.
		/// </summary>
		public void Invalidate() { }
	}

	/// <summary>
	/// The window's input. The host sets the touch: its position and the first mouse button, held while the
	/// finger is down; the press and the release are seen for one frame. No keyboard is here.
	/// </summary>
	public partial class WindowInput
	{
		private bool mousePressed;
		private bool mouseWasPressed;
		private bool mouseWasReleased;
		public Vector2 MousePosition { get; set; }
		public float WheelScrollAmount { get; set; }
		public bool IsKeyPressed(Key key) => false;
		public bool WasKeyPressed(Key key) => false;
		public bool WasKeyReleased(Key key) => false;
		public bool IsMousePressed(int button = 0) => button == 0 && mousePressed;
		public bool WasMousePressed(int button = 0) => button == 0 && mouseWasPressed;
		public bool WasMouseReleased(int button = 0) => button == 0 && mouseWasReleased;

		/// <summary>Presses or releases the first mouse button, as a touch begins or ends.</summary>
		public void SetMousePressed(bool pressed)
		{
			if (pressed == mousePressed)
				return;
			mousePressed = pressed;
			mouseWasPressed = pressed;
			mouseWasReleased = !pressed;
		}

		/// <summary>Called when a frame ends: a press or release is seen by that frame only.</summary>
		internal void EndFrame() => mouseWasPressed = mouseWasReleased = false;
		/// <summary>
		/// In this stub, touch queries always answer false, so a finger shows up only as the first
		/// mouse button; the engine on a device also reports the touch itself.
		/// </summary>
		public bool WasTouchBegan(int index) => false;
		public bool IsTouching(int index) => false;
	}

	public static partial class Environment
	{
		/// <summary>No browser here: the url is only remembered.</summary>
		public static string LastOpenedUrl { get; private set; }
		public static void OpenUrl(string url) => LastOpenedUrl = url;
	}

	public static partial class Localization
	{
		public static Dictionary<string, string> Dictionary { get; } = new Dictionary<string, string>();
		/// <summary>The text of the key in the current dictionary, else the key itself.</summary>
		public static string Localize(this string key) => key != null && Dictionary.TryGetValue(key, out var text) ? text : key;
	}

	public partial struct Key : IEquatable<Key>
	{
		public readonly int Code;
		public Key(int code) { Code = code; }
		public static readonly Key Unknown = new Key(0);
		public static readonly Key Mouse0 = new Key(1);
		public static readonly Key Mouse1 = new Key(2);
		public static readonly Key MouseWheelUp = new Key(3);
		public static readonly Key MouseWheelDown = new Key(4);
		public static readonly Key Escape = new Key(5);
		public static readonly Key Enter = new Key(6);
		public static readonly Key BackSpace = new Key(7);
		public static readonly Key Touch0 = new Key(8);
		public bool Equals(Key other) => Code == other.Code;
		public override bool Equals(object obj) => obj is Key k && Equals(k);
		public override int GetHashCode() => Code;
		public static bool operator ==(Key a, Key b) => a.Code == b.Code;
		public static bool operator !=(Key a, Key b) => a.Code != b.Code;
	}

	public partial class Logger
	{
		public void Info(string message) => Console.WriteLine("[Info] " + message);
		public void Info(string format, params object[] args) => Info(string.Format(format, args));
		public void Warning(string message) => Console.WriteLine("[Warning] " + message);
		public void Warning(string format, params object[] args) => Warning(string.Format(format, args));
		public void Error(string message) => Console.Error.WriteLine("[Error] " + message);
		public void Error(string format, params object[] args) => Error(string.Format(format, args));
		public void Debug(string message) => Console.WriteLine("[Debug] " + message);
	}

	public partial class Exception : System.Exception
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string format, params object[] args) : base(string.Format(format, args)) { }
	}

	public static partial class Toolbox
	{
		public static bool IsNullOrWhiteSpace(string s) => string.IsNullOrWhiteSpace(s);
		public static void Swap<T>(ref T a, ref T b) => (a, b) = (b, a);
	}

	/// <summary>Sound switch and players; nothing is heard.</summary>
	public partial class Audio : Node
	{
		public static bool GloballyEnable { get; set; } = true;
		public SerializableSample Sample { get; set; }
		public bool Looping { get; set; }
		public float Volume { get; set; } = 1;
		public float Pitch { get; set; } = 1;
		public float Pan { get; set; }
		public float FadeTime { get; set; }
		public AudioChannelGroup Group { get; set; }
		public bool IsPlaying() => playing;
		public bool Continuous { get; set; }
		public float AuxiliaryVolume { get; set; } = 1;
		public float AuxiliaryPitch { get; set; } = 1;
		private bool playing;
		/// <summary>
		/// In this stub, playing is only a flag that follows GloballyEnable, and no sample is
		/// loaded or sounded.
		/// </summary>
		public virtual void Play() { playing = GloballyEnable; }
		public virtual void Stop() { playing = false; }
		public virtual void Pause() { playing = false; }
		public virtual void Resume() { playing = GloballyEnable; }
	}

	public enum AudioChannelGroup
	{
		Effects,
		Music,
		Voice,
	}

	public partial class SerializableSample
	{
		public string Path { get; set; }
		public SerializableSample() { }
		public SerializableSample(string path) { Path = path; }
	}
}
