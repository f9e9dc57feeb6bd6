// Stand-in for the Lime engine: presenters, render chains and the renderer; drawing and the GPU do nothing.
using System;
using System.Collections.Generic;

namespace Lime
{
	public interface IPresenter
	{
		RenderObject GetRenderObject(Node node);
		bool PartialHitTest(Node node, ref HitTestArgs args);
	}

	public partial class CustomPresenter : IPresenter
	{
		public virtual void Render(Node node) { }
		public virtual RenderObject GetRenderObject(Node node) => null;
		public virtual bool PartialHitTest(Node node, ref HitTestArgs args) => false;
		public virtual IPresenter Clone() => (IPresenter)MemberwiseClone();
	}

	public partial class DefaultPresenter : CustomPresenter
	{
		public static readonly DefaultPresenter Instance = new DefaultPresenter();
	}

	public partial class CompoundPresenter : List<IPresenter>, IPresenter
	{
		public void Push(IPresenter presenter) => Insert(0, presenter);
		public RenderObject GetRenderObject(Node node) => null;
		public bool PartialHitTest(Node node, ref HitTestArgs args)
		{
			foreach (var p in this)
				if (p.PartialHitTest(node, ref args))
					return true;
			return false;
		}
	}

	public interface IRenderChainBuilder
	{
		void AddToRenderChain(RenderChain chain);
	}

	/// <summary>Collects nodes by layer; nothing is drawn.</summary>
	public partial class RenderChain
	{
		public readonly List<Node> Nodes = new List<Node>();
		public int CurrentLayer { get; set; }
		/// <summary>
		/// The presenter argument and CurrentLayer are ignored in this stub, so nodes stay in the
		/// order they were added, unlike Lime, which files them into layers.
		/// </summary>
		public void Add(Node node, IPresenter presenter = null) => Nodes.Add(node);
		public void Clear() => Nodes.Clear();
		/// <summary>
		/// This stub leaves the list untouched; in Lime it gathers a render object for each
		/// collected node.
		/// </summary>
		public void GetRenderObjects(RenderObjectList list) { }
	}

	public abstract partial class RenderObject
	{
		public abstract void Render();
		public virtual void Release() { OnRelease(); }
		protected virtual void OnRelease() { }
	}

	public partial class WidgetRenderObject : RenderObject
	{
		public Matrix32 LocalToWorldTransform;
		public Blending Blending;
		public ShaderId Shader;
		public override void Render() { }
		public void PrepareRenderState() { }
		public void CaptureRenderState(Widget widget)
		{
			LocalToWorldTransform = widget.LocalToWorldTransform;
			Blending = widget.GlobalBlending;
			Shader = widget.GlobalShader;
		}
	}

	public partial class RenderObjectList : List<RenderObject>
	{
		public void Render() { foreach (var o in this) o.Render(); }
	}

	public static partial class RenderObjectPool<T> where T : RenderObject, new()
	{
		/// <summary>
		/// This stub always allocates a new object, unlike Lime's pool, which reuses released
		/// objects.
		/// </summary>
		public static T Acquire() => new T();
	}

	public partial struct Vertex
	{
		public Vector2 Pos;
		public Color4 Color;
		public Vector2 UV1;
		public Vector2 UV2;
	}

	public interface ITexture : IDisposable
	{
		Size ImageSize { get; }
		Size SurfaceSize { get; }
		bool IsStubTexture { get; }
		string SerializationPath { get; set; }
		bool IsTransparentPixel(int x, int y);
	}

	/// <summary>A texture that only knows its path and size.</summary>
	public partial class Texture2D : ITexture
	{
		public Size ImageSize { get; set; }
		public Size SurfaceSize => ImageSize;
		/// <summary>
		/// Every texture reports itself as a stub here, while in Lime only placeholder textures do.
		/// </summary>
		public bool IsStubTexture => true;
		public string SerializationPath { get; set; }
		/// <summary>
		/// This stub does not read the file, so ImageSize stays zero, unlike Lime, which loads the
		/// image.
		/// </summary>
		public static Texture2D FromFile(string path) => new Texture2D { SerializationPath = path };
		/// <summary>
		/// This stub always returns false; Lime checks the loaded image.
		/// </summary>
		public bool IsTransparentPixel(int x, int y) => false;
		public void LoadImage(string path) { SerializationPath = path; }
		public void Dispose() { }
	}

	public partial class SerializableTexture : Texture2D
	{
		public SerializableTexture() { }
		public SerializableTexture(string path) { SerializationPath = path; }
	}

	public partial class RenderTexture : Texture2D
	{
		public RenderTexture(int width, int height) { ImageSize = new Size(width, height); }
	}

	public partial class Bitmap : IDisposable
	{
		public int Width { get; }
		public int Height { get; }
		public Bitmap(int width = 0, int height = 0) { Width = width; Height = height; }
		public void Dispose() { }
	}

	public interface IMaterial
	{
		string Id { get; set; }
		int PassCount { get; }
		void Apply(int pass);
	}

	public partial class ShaderParams
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public ShaderParamKey<T> GetParamKey<T>(string name) => new ShaderParamKey<T>(name);
		public void Set<T>(ShaderParamKey<T> key, T value) => values[key.Name] = value;
	}

	public partial class ShaderParamKey<T>
	{
		public readonly string Name;
		public ShaderParamKey(string name) { Name = name; }
	}

	public partial class ShaderProgram
	{
		public ShaderProgram(IEnumerable<Shader> shaders = null, IEnumerable<ShaderProgram.AttribLocation> attribLocations = null, IEnumerable<ShaderProgram.Sampler> samplers = null) { }
		public partial class AttribLocation { public string Name; public int Index; }
		public partial class Sampler { public string Name; public int Stage; }
	}

	public partial class Shader { }
	public partial class VertexShader : Shader { public VertexShader(string source = null) { } }
	public partial class FragmentShader : Shader { public FragmentShader(string source = null) { } }

	public enum RenderingBackend
	{
		OpenGL,
		OpenGLES2,
		Direct3D11,
		Vulkan,
		Metal,
	}

	/// <summary>Holds render state only; drawing calls do nothing.</summary>
	public static partial class Renderer
	{
		public static Matrix32 Transform1 { get; set; } = Matrix32.Identity;
		public static Matrix32 Transform2 { get; set; } = Matrix32.Identity;
		public static Blending Blending { get; set; }
		public static ShaderId Shader { get; set; }
		public static WindowRect Viewport { get; set; }
		public static ShaderParams GlobalShaderParams { get; } = new ShaderParams();
		public static void DrawLine(Vector2 a, Vector2 b, Color4 color, float thickness = 1, LineCap cap = LineCap.Butt) { }
		public static void DrawLine(float x0, float y0, float x1, float y1, Color4 color, float thickness = 1, LineCap cap = LineCap.Butt) { }
		public static void DrawRect(Vector2 a, Vector2 b, Color4 color) { }
		public static void DrawRectOutline(Vector2 a, Vector2 b, Color4 color, float thickness = 1) { }
		public static void DrawSprite(ITexture texture, Color4 color, Vector2 position, Vector2 size, Vector2 uv0, Vector2 uv1) { }
		public static void DrawTriangleStrip(ITexture texture, Vertex[] vertices, int numVertices) { }
		public static void DrawTriangleStrip(ITexture texture1, ITexture texture2, IMaterial material, Vertex[] vertices, int numVertices) { }
		public static void DrawTriangleFan(ITexture texture, Vertex[] vertices, int numVertices) { }
		public static void Flush() { }
	}

	public enum LineCap
	{
		Butt,
		Round,
		Square,
	}

	/// <summary>The renderer of the current thread; state is kept, drawing does nothing.</summary>
	public partial class RendererWrapper
	{
		public static RendererWrapper Current { get; set; } = new RendererWrapper();
		public Matrix32 Transform1 { get; set; } = Matrix32.Identity;
		public Matrix32 Transform2 { get; set; } = Matrix32.Identity;
		public Blending Blending { get; set; }
		public ShaderId Shader { get; set; }
		public Viewport Viewport { get; set; }
		public void DrawLine(Vector2 a, Vector2 b, Color4 color, float thickness = 1, LineCap cap = LineCap.Butt) { }
		public void DrawRect(Vector2 a, Vector2 b, Color4 color) { }
		public void DrawRectOutline(Vector2 a, Vector2 b, Color4 color, float thickness = 1) { }
		public void DrawSprite(ITexture texture, Color4 color, Vector2 position, Vector2 size, Vector2 uv0, Vector2 uv1) { }
		public void DrawTriangleStrip(ITexture texture, Vertex[] vertices, int numVertices) { }
		/// <summary>No GPU here: the callback gets an empty bitmap of the widget's size.</summary>
		public void GetBitmap(Widget widget, Action<Bitmap> action) => action?.Invoke(new Bitmap((int)widget.Width, (int)widget.Height));
	}

	public partial struct WindowRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
	}
}
