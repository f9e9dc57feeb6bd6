// Stand-in for the Lime engine: materials, shader bookkeeping, text carets and node references; no GPU behind them.
using System.Collections.Generic;

namespace Lime
{
	public interface IMaterialComponentOwner
	{
		IMaterial Material { get; set; }
	}

	public partial class Image : IMaterialComponentOwner
	{
		public IMaterial Material { get => CustomMaterial; set => CustomMaterial = value; }
	}

	/// <summary>Tints grey to one colour; equal when the colours are equal.</summary>
	public partial class ColorizeMaterial : IMaterial
	{
		public string Id { get; set; }
		public int PassCount => 1;
		public Color4 Color { get; set; } = Color4.White;
		public void Apply(int pass) { }
		public IMaterial Clone() => new ColorizeMaterial { Id = Id, Color = Color };
		public override bool Equals(object obj) => obj is ColorizeMaterial m && m.Color == Color;
		public override int GetHashCode() => Color.GetHashCode();
	}

	public partial struct BlendState
	{
		public Blending Blending;
	}

	public static partial class BlendingExtensions
	{
		public static BlendState GetBlendState(this Blending blending) => new BlendState { Blending = blending };
	}

	/// <summary>Keeps the last state it was given.</summary>
	public static partial class PlatformRenderer
	{
		public static ShaderProgram ShaderProgram { get; private set; }
		public static ShaderParams[] ShaderParams { get; private set; }
		public static BlendState BlendState { get; private set; }
		public static void SetShaderProgram(ShaderProgram program) => ShaderProgram = program;
		public static void SetShaderParams(ShaderParams[] shaderParams) => ShaderParams = shaderParams;
		public static void SetBlendState(BlendState state) => BlendState = state;
	}

	public static partial class ShaderPrograms
	{
		public static partial class Attributes
		{
			public static IEnumerable<ShaderProgram.AttribLocation> GetLocations() => new[] {
				new ShaderProgram.AttribLocation { Name = "inPos", Index = 0 },
				new ShaderProgram.AttribLocation { Name = "inColor", Index = 1 },
				new ShaderProgram.AttribLocation { Name = "inTexCoords1", Index = 2 },
			};
		}

		public static IEnumerable<ShaderProgram.Sampler> GetSamplers() => new[] {
			new ShaderProgram.Sampler { Name = "tex1", Stage = 0 },
		};
	}

	public interface ICaretPresenter : IPresenter
	{
		Vector2 Position { get; set; }
		Color4 Color { get; set; }
		bool Visible { get; set; }
	}

	public interface ITriggerable
	{
		void OnTrigger(string property, object value, double animationTimeCorrection = 0);
	}

	/// <summary>Refers to a node by id; resolved among the descendants of a host node.</summary>
	public partial class NodeReference<T> where T : Node
	{
		public string Id { get; set; }
		public NodeReference() { }
		public NodeReference(string id) { Id = id; }
		public T GetNode(Node host) => string.IsNullOrEmpty(Id) ? null : host?.TryFind<T>(Id);
	}

	public partial class Node
	{
		/// <summary>The nearest node (this or an ancestor) that holds animations.</summary>
		public IAnimationHost GetAnimationHost() => this;
	}
}

namespace Lime
{
	public enum TextureBlending
	{
		None,
		Multiply,
		Add,
	}

	/// <summary>The material of plain widget drawing, one shared instance per set of parameters.</summary>
	public partial class WidgetMaterial : IMaterial
	{
		private static readonly Dictionary<(Blending, ShaderId, int, TextureBlending, bool), WidgetMaterial> instances = new Dictionary<(Blending, ShaderId, int, TextureBlending, bool), WidgetMaterial>();
		public string Id { get; set; }
		public int PassCount => 1;
		public Blending Blending { get; private set; }
		public ShaderId Shader { get; private set; }
		public void Apply(int pass) { }
		public IMaterial Clone() => (IMaterial)MemberwiseClone();

		public static WidgetMaterial GetInstance(Blending blending, ShaderId shader, int numTextures, TextureBlending textureBlending = TextureBlending.Multiply, bool premulAlpha = false)
		{
			var key = (blending, shader, numTextures, textureBlending, premulAlpha);
			lock (instances) {
				if (!instances.TryGetValue(key, out var m))
					instances[key] = m = new WidgetMaterial { Blending = blending, Shader = shader };
				return m;
			}
		}
	}

	/// <summary>The usual 3D material; keeps its texture and colour.</summary>
	public partial class CommonMaterial : IMaterial
	{
		public string Id { get; set; }
		public int PassCount => 1;
		public ITexture DiffuseTexture { get; set; }
		public Color4 DiffuseColor { get; set; } = Color4.White;
		public void Apply(int pass) { }
		public IMaterial Clone() => new CommonMaterial { Id = Id, DiffuseTexture = DiffuseTexture, DiffuseColor = DiffuseColor };
	}

	/// <summary>Copies objects: materials and ICloneable by their own Clone, other objects through the serializer.</summary>
	public static partial class Cloner
	{
		public static T Clone<T>(T obj)
		{
			switch (obj) {
				case null: return default;
				case IMaterial m: return (T)m.GetType().GetMethod("Clone").Invoke(m, null);
				case System.ICloneable c: return (T)c.Clone();
			}
			var stream = new System.IO.MemoryStream();
			InternalPersistence.Instance.WriteObject(null, stream, obj, Persistence.Format.Binary);
			stream.Position = 0;
			return (T)InternalPersistence.Instance.ReadObject<object>(null, stream, System.Activator.CreateInstance(obj.GetType(), true));
		}
	}

	public static partial class GeometryUtils
	{
		/// <summary>Which side of the line a-b the point is on: the sign of the cross product, 0 on the line.</summary>
		public static float CalcPointHalfPlane(Vector2 point, Vector2 a, Vector2 b) =>
			(b.X - a.X) * (point.Y - a.Y) - (b.Y - a.Y) * (point.X - a.X);
	}

	/// <summary>Blends animations of a node; the stand-in keeps no blendings.</summary>
	public partial class AnimationBlender : NodeComponent
	{
		public void ClearBlendings() { }
	}

	public static partial class AnimableExtensions
	{
		/// <summary>The node an animable belongs to, walking up the owners.</summary>
		public static IAnimationHost GetAnimationHost(this IAnimable animable)
		{
			for (var a = animable; a != null; a = a.Owner)
				if (a is IAnimationHost host)
					return host;
			return null;
		}
	}
}

namespace Lime
{
	public partial class Node
	{
		/// <summary>Whether the editor has this node's content open; there is no editor here.</summary>
		public bool IsContentEditing() => false;
	}
}
