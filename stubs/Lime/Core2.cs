// Stand-in for the Lime engine: members that Cyvinix.Core2 calls and the other stand-in files lack; text effects are only kept, never drawn.
using System.Collections.Generic;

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
		public float SpaceAfter { get; set; }
		public Color4 TextColor { get; set; }
		public int GradientMapIndex { get; set; }
		public float LetterSpacing { get; set; }
	}
}
