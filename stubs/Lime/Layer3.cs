// Stand-in for the Lime engine members that Robot.Layer3 (044) calls: geometry is real, gestures and input scopes do nothing, text size is an estimate.
using System;
using System.IO;

namespace Lime
{
	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineIconGenerationAttribute : Attribute
	{
		public readonly string Abbreviation;
		public readonly int Color;
		public TangerineIconGenerationAttribute(string abbreviation, int color) { Abbreviation = abbreviation; Color = color; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public partial class TangerineDefaultCharsetAttribute : Attribute { }

	/// <summary>Recognized when the press lasts the given seconds; without a device no press comes, so it never fires.</summary>
	public partial class LongTapGesture : Gesture
	{
		public float Duration { get; }
		public event Action Recognized;
		public LongTapGesture(float duration, Action recognized = null)
		{
			Duration = duration;
			Recognized += recognized;
		}
	}

	public partial struct Rectangle
	{
		public Rectangle OffsetBy(Vector2 offset) => new Rectangle(A + offset, B + offset);
	}

	public partial struct Vector2
	{
		public static readonly Vector2 East = new Vector2(1, 0);
	}

	public partial struct Vector3
	{
		public static readonly Vector3 UnitY = new Vector3(0, 1, 0);
	}

	public partial struct Quaternion
	{
		/// <summary>The rotation by the angle in radians around the axis.</summary>
		public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
		{
			var half = angle * 0.5f;
			var s = MathF.Sin(half);
			return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, MathF.Cos(half));
		}
	}

	public partial class SimpleText
	{
		/// <summary>The processor the game adds for all simple texts; no text is drawn here, so nothing calls it.</summary>
		public static event TextProcessorDelegate GlobalTextProcessor;

		/// <summary>The size the whole text would take on one line, whatever the widget's width.</summary>
		public Vector2 MeasureUncutText() => MeasureText().Size;
	}

	public partial class RichText
	{
		/// <summary>The processor the game adds for all rich texts; no text is drawn here, so nothing calls it.</summary>
		public static event TextProcessorDelegate GlobalTextProcessor;
	}

	public partial class WidgetInput
	{
		/// <summary>Input is not captured by scopes here, so restricting it changes nothing.</summary>
		public void RestrictScope() { }
	}

	public partial class Node
	{
		/// <summary>Runs the marker with its start moved by the correction, in seconds.</summary>
		public bool TryRunAnimation(string markerId, string animationId, double animationTimeCorrection) =>
			Animations.TryFind(animationId, out var a) && a.TryRun(markerId, animationTimeCorrection);

		/// <summary>Remembers the asset path the node was loaded from.</summary>
		[NodeComponentDontSerialize]
		public partial class AssetBundlePathComponent : NodeComponent
		{
			public string Path { get; set; }
			public AssetBundlePathComponent() { }
			public AssetBundlePathComponent(string path) { Path = path; }
		}
	}

	public partial class Widget
	{
		/// <summary>Makes the widget fill the container and keeps the anchors on all four sides.</summary>
		public void ExpandToContainerWithAnchors(Widget container)
		{
			Position = Pivot * container.Size;
			Size = container.Size;
			Anchors = Anchors.LeftRightTopBottom;
		}
	}

	public partial class Persistence
	{
		/// <summary>A deep copy made by writing the object and reading it back.</summary>
		public T Clone<T>(T obj)
		{
			using var stream = new MemoryStream();
			WriteObject(null, stream, obj, Format.Binary);
			stream.Position = 0;
			return ReadObject<T>(null, stream);
		}
	}
}
