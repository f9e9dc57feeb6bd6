// Stand-in for the Lime engine: small 2D scene nodes (particles, bones, mesh points) that keep their values and draw nothing.
namespace Lime
{
	public partial class ParticleEmitter : Widget { }
	public partial class ParticlesMagnet : Widget { }
	public partial class ParticleModifier : Node { }

	public partial class Bone : Node
	{
		public Vector2 Position { get; set; }
		public float Rotation { get; set; }
		public float Length { get; set; }
		public int Index { get; set; }
		public int BaseIndex { get; set; }
	}

	public partial class DistortionMeshPoint : Node
	{
		public Vector2 Position { get; set; }
		public Color4 Color { get; set; } = Color4.White;
		public Vector2 UV { get; set; }
		public Vector2 Offset { get; set; }
	}
}
