// Stand-in for the Lime engine: members that Cyvinix.Core2 calls and the other stand-in files lack; the window's frame loop is driven by the host, drawing and text effects do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Lime
{
	/// <summary>Turns the pointer's travel into the drag's motion; the stand-in has no pointer, so it is only kept.</summary>
	public interface IMotionStrategy
	{
	}

	public partial class DragGesture
	{
		public IMotionStrategy MotionStrategy { get; }

		public DragGesture(int buttonIndex, DragDirection direction, bool exclusive, float dragThreshold, IMotionStrategy motionStrategy)
			: this(buttonIndex, direction, exclusive, dragThreshold)
		{
			MotionStrategy = motionStrategy;
		}
	}

	public partial class ShadowParams
	{
	}

	/// <summary>The outline, gradient and shadows of a text; the values are kept, nothing is drawn.</summary>
	public partial class SignedDistanceFieldComponent : BehaviorComponent
	{
		public float Softness { get; set; }
		public float Dilate { get; set; }
		public float Thickness { get; set; }
		public Color4 OutlineColor { get; set; }
		public bool GradientEnabled { get; set; }
		public ColorGradient Gradient { get; set; }
		public float GradientAngle { get; set; }
		public List<ShadowParams> Overlays { get; } = new List<ShadowParams>();
		public List<ShadowParams> Shadows { get; } = new List<ShadowParams>();
		public List<ShadowParams> InnerShadows { get; } = new List<ShadowParams>();
	}

	public partial class SimpleText
	{
		public int GradientMapIndex { get; set; }
		public float LetterSpacing { get; set; }
	}

	public partial class TextStyle : Node
	{
		public SerializableFont Font { get; set; }
		public float Size { get; set; }
		public float SpaceAfter { get; set; }
		public Color4 TextColor { get; set; }
		public int GradientMapIndex { get; set; }
		public float LetterSpacing { get; set; }
	}

	public partial class RichText
	{
		/// <summary>Makes the text show as it is: the markup brackets are doubled.</summary>
		public static string Escape(string text) => text?.Replace("<", "<<").Replace(">", ">>");
	}

	public partial class Widget
	{
		public static Widget Focused => focused;

		public float MinMaxHeight
		{
			set {
				MinSize = new Vector2(MinSize.X, value);
				MaxSize = new Vector2(MaxSize.X, value);
			}
		}

		public float MinMaxWidth
		{
			set {
				MinSize = new Vector2(value, MinSize.Y);
				MaxSize = new Vector2(value, MaxSize.Y);
			}
		}

		/// <summary>Makes the widget fill its parent.</summary>
		public void ExpandToContainer()
		{
			if (ParentWidget != null) {
				Position = Pivot * ParentWidget.Size;
				Size = ParentWidget.Size;
			}
		}
	}

	/// <summary>The engine's text widget type; only its name is used here.</summary>
	public partial class Text : RichText
	{
	}

	public partial class Widget
	{
		/// <summary>Adds the widget and its descendants to the chain, on the given layer when it is not 0.</summary>
		public void AddSelfAndChildrenToRenderChain(RenderChain chain, int layer)
		{
			var savedLayer = chain.CurrentLayer;
			if (layer != 0)
				chain.CurrentLayer = layer;
			chain.Add(this);
			foreach (var node in Nodes)
				node.AddToRenderChain(chain);
			chain.CurrentLayer = savedLayer;
		}
	}

	public partial class LayoutCell
	{
		public float StretchX { get; set; } = 1;
		public float StretchY { get; set; } = 1;
	}

	public enum LayoutDirection
	{
		LeftToRight,
		TopToBottom,
	}

	/// <summary>Puts the children one after another; no layout pass runs here, the values are kept.</summary>
	public partial class LinearLayout : ILayout
	{
		public LayoutDirection Direction { get; set; }
		public float Spacing { get; set; }

		public LinearLayout(LayoutDirection direction)
		{
			Direction = direction;
		}
	}

	/// <summary>A presenter that hands the drawing to a delegate; nothing is drawn here.</summary>
	public partial class DelegatePresenter<T> : IPresenter where T : Node
	{
		private readonly Action<T> render;

		public DelegatePresenter(Action<T> render)
		{
			this.render = render;
		}

		public RenderObject GetRenderObject(Node node) => null;

		public bool PartialHitTest(Node node, ref HitTestArgs args) => false;
	}

	public partial class WidgetContext
	{
		/// <summary>The keys that a node capturing the mouse takes for itself.</summary>
		public static HashSet<Key> NodeCaptureKeys { get; } = new HashSet<Key>();
	}

	public partial struct Key
	{
		public static readonly Key Shift = new Key(201);
		public static readonly Key Control = new Key(202);
		public static readonly Key Tilde = new Key(203);
		public static readonly Key P = new Key(204);
		public static readonly Key F1 = new Key(211);
		public static readonly Key F2 = new Key(212);
		public static readonly Key F10 = new Key(220);
		public static readonly Key F11 = new Key(221);
		public static readonly Key F12 = new Key(222);
	}

	public partial struct Matrix32
	{
		public static Matrix32 Scaling(float x, float y) => Scaling(new Vector2(x, y));
	}

	public static partial class Mathf
	{
		public static float Log(float value) => (float)Math.Log(value);
	}

	public partial class WindowOptions
	{
		public string Title;
		public bool UseTimer;
		public bool AsyncRendering;
	}

	public delegate void UpdatingDelegate(float delta);

	/// <summary>No device runs the window: the host calls ProcessFrame once a frame.</summary>
	public partial class Window
	{
		private readonly List<Action> renderingActions = new List<Action>();

		/// <summary>True while the render half of a frame runs.</summary>
		public bool IsRenderingPhase { get; private set; }

		public Window() { }

		public Window(WindowOptions options)
		{
			Title = options?.Title;
		}

		public string Title { get; set; }

		public bool VSync { get; set; } = true;

		public float FPS { get; private set; }

		public event UpdatingDelegate Updating;

		public event Action Rendering;

		public void InvokeOnRendering(Action action) => renderingActions.Add(action);

		/// <summary>One frame of the device's loop: the update, then the render; the input's press and release last that frame.</summary>
		public void ProcessFrame(float delta)
		{
			Application.ProcessPendingActions();
			FPS = delta > 0 ? 1 / delta : 0;
			Updating?.Invoke(delta);
			IsRenderingPhase = true;
			try {
				var actions = renderingActions.ToArray();
				renderingActions.Clear();
				foreach (var action in actions)
					action();
				Rendering?.Invoke();
			} finally {
				IsRenderingPhase = false;
			}
			Input.EndFrame();
		}
	}

	public static partial class WindowExtensions
	{
		extension(IWindow window)
		{
			public bool VSync
			{
				get => (window as Window)?.VSync ?? true;
				set {
					if (window is Window w)
						w.VSync = value;
				}
			}

			public bool IsRenderingPhase => (window as Window)?.IsRenderingPhase ?? false;

			public Display Display => new Display(window.ClientSize * window.PixelScale);

			/// <summary>A window that is not driven here runs the action at once.</summary>
			public void InvokeOnRendering(Action action)
			{
				if (window is Window w)
					w.InvokeOnRendering(action);
				else
					action();
			}
		}
	}

	/// <summary>The screen that shows a window; its size is in pixels.</summary>
	public partial class Display
	{
		public Vector2 Size { get; }

		public Display(Vector2 size)
		{
			Size = size;
		}
	}

	/// <summary>Plays recorded input between updates; nothing is recorded here.</summary>
	public partial class InputSimulator
	{
		public void OnBetweenFrames(float delta) { }
	}

	public partial class WindowInput
	{
		public InputSimulator Simulator { get; } = new InputSimulator();
		public Matrix32 MousePositionTransform { get; set; } = Matrix32.Identity;
		public bool WasTouchEnded(int index) => false;
		public Vector2 GetTouchPosition(int index) => MousePosition;
		public void ConsumeKey(Key key) { }
	}

	public static partial class Application
	{
		private static readonly WindowInput windowlessInput = new WindowInput();

		/// <summary>The screen's dots per inch; the host sets the device's value.</summary>
		public static Vector2 ScreenDPI { get; set; } = new Vector2(160, 160);

		public static WindowInput Input => MainWindow?.Input ?? windowlessInput;

		/// <summary>Raised by the host when the application closes; a handler returns whether closing may go on.</summary>
		public static event Func<bool> Exiting;
	}

	public static partial class RenderBatchLimits
	{
		public static int MaxVertices { get; set; } = 400;
		public static int MaxIndices { get; set; } = 600;
	}

	public static partial class Renderer
	{
		/// <summary>Nothing is drawn, so no draw call is counted.</summary>
		public static int DrawCalls { get; private set; }
	}

	public partial class RendererWrapper
	{
		public void BeginFrame() { }
		public void EndFrame() { }
		public void SetOrthogonalProjection(float left, float top, float right, float bottom) { }
		public void DrawRect(float x0, float y0, float x1, float y1, Color4 color) { }
		public void DrawTriangleFan(ITexture texture1, ITexture texture2, Vertex[] vertices, int numVertices) { }
	}

	public static partial class PlatformRenderer
	{
		/// <summary>There is no GPU pipeline to cache.</summary>
		public static bool PipelineCacheSupported => false;
		public static byte[] GetPipelineCacheData() => null;
		public static void SetPipelineCacheData(byte[] data) { }
	}

	public partial class WindowWidget
	{
		public void PrepareToRender() { }
		public void RenderAll() { }
	}

	/// <summary>Textures are never loaded here: the pool raises no events and holds nothing to discard.</summary>
	public partial class TexturePool
	{
		public static TexturePool Instance { get; } = new TexturePool();
		public event Action<string> TextureCreating;
		public event Action<string, ITexture> TextureCreated;
		public void DiscardTexturesUnderPressure() { }
		public void DiscardAllTextures() { }
	}

	public partial class CommonTexture
	{
		public static int TotalMemoryUsedMb => 0;
	}

	/// <summary>
	/// Reads a dictionary text: each entry is a line "[key]" and then the lines of its text,
	/// up to the next key line; blank lines at the end of a text are dropped.
	/// </summary>
	public partial class LocalizationDictionaryTextSerializer
	{
		public void Read(Dictionary<string, string> dictionary, Stream stream)
		{
			string key = null;
			var text = new StringBuilder();
			void Flush()
			{
				if (key != null)
					dictionary[key] = text.ToString().TrimEnd('\r', '\n');
				text.Clear();
			}
			using var reader = new StreamReader(stream);
			string line;
			while ((line = reader.ReadLine()) != null) {
				if (line.StartsWith("[") && line.EndsWith("]")) {
					Flush();
					key = line.Substring(1, line.Length - 2);
				} else if (key != null) {
					text.Append(line).Append('\n');
				}
			}
			Flush();
		}
	}

	public static partial class LocalizationExtensions
	{
		public static void ReadFromStream(this Dictionary<string, string> dictionary, LocalizationDictionaryTextSerializer serializer, Stream stream) =>
			serializer.Read(dictionary, stream);
	}
}

namespace Lime
{
	public partial class Node
	{
		private bool frozen;

		/// <summary>A frozen node is not updated; for a widget this is the widget's own flag.</summary>
		public bool Frozen
		{
			get => this is Widget widget ? widget.Frozen : frozen;
			set {
				if (this is Widget widget)
					widget.Frozen = value;
				else
					frozen = value;
			}
		}
	}

	/// <summary>There is no audio device: a played sound is only its handle.</summary>
	public static partial class AudioSystem
	{
		public static Sound Play(SerializableSample sample, AudioChannelGroup group, bool looping = false, float priority = 0.5f,
			float fadeinTime = 0, bool paused = false, float volume = 1, float pan = 0, float pitch = 1) => new Sound();
	}
}
