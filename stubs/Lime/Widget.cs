// Stand-in for the Lime engine: 2D widgets, their geometry and transforms; text and images keep their values and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lime
{
	public partial class Widget : Node
	{
		private Vector2 size = new Vector2(100, 100);
		public Vector2 Position { get; set; }
		public float X { get => Position.X; set => Position = new Vector2(value, Position.Y); }
		public float Y { get => Position.Y; set => Position = new Vector2(Position.X, value); }
		public virtual Vector2 Size { get => size; set => size = value; }
		public float Width { get => Size.X; set => Size = new Vector2(value, Size.Y); }
		public float Height { get => Size.Y; set => Size = new Vector2(Size.X, value); }
		public Vector2 Scale { get; set; } = Vector2.One;
		public Vector2 Pivot { get; set; }
		public float Rotation { get; set; }
		public Color4 Color { get; set; } = Color4.White;
		public Vector2 Skew { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool Frozen { get; set; }
		public float Opacity { get => Color.A / 255f; set => Color = new Color4(Color.R, Color.G, Color.B, (byte)(value * 255)); }
		public Blending Blending { get; set; }
		public ShaderId Shader { get; set; }
		public Thickness Padding { get; set; }
		public Anchors Anchors { get; set; }
		public HitTestMethod HitTestMethod { get; set; }
		public Vector2 MinSize { get; set; }
		public Vector2 MaxSize { get; set; } = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
		public LayoutCell LayoutCell { get; set; }
		public ILayout Layout { get; set; }
		public virtual ITexture Texture { get; set; }
		public Action Clicked { get; set; }
		public ClipMethod ClipChildren { get; set; }
		public RenderTarget RenderTarget { get; set; }
		public bool GloballyEnabled { get { for (var w = this; w != null; w = w.ParentWidget) if (!w.Enabled) return false; return true; } }
		public Vector2 GlobalPivotPosition => LocalToWorldTransform.TransformVector(Pivot * Size);
		public WidgetInput Input => input ??= new WidgetInput(this);
		private WidgetInput input;
		public Widget ParentWidget => Parent as Widget;
		/// <summary>
		/// This stub always returns false; Lime tests the mouse against the widget.
		/// </summary>
		public virtual bool IsMouseOver() => false;

		public bool GloballyVisible
		{
			get {
				for (Node n = this; n != null; n = n.Parent)
					if (n is Widget w && !w.Visible || n is Node3D n3 && !n3.Visible)
						return false;
				return true;
			}
		}

		public Color4 GlobalColor => ParentWidget == null ? Color : Color * ParentWidget.GlobalColor;
		public Blending GlobalBlending => Blending != Blending.Inherited || ParentWidget == null ? Blending : ParentWidget.GlobalBlending;
		public ShaderId GlobalShader => Shader != ShaderId.Inherited || ParentWidget == null ? Shader : ParentWidget.GlobalShader;
		public Vector2 GlobalPosition => LocalToWorldTransform.T;
		public Vector2 GlobalCenter => LocalToWorldTransform.TransformVector(Size / 2);

		public Matrix32 CalcLocalToParentTransform() =>
			Matrix32.Transformation(Pivot * Size, Scale, Rotation * Mathf.DegToRad, Position - Pivot * Size);

		public Matrix32 LocalToWorldTransform =>
			ParentWidget == null ? CalcLocalToParentTransform() : CalcLocalToParentTransform() * ParentWidget.LocalToWorldTransform;

		public Matrix32 CalcTransitionToSpaceOf(Widget container) => LocalToWorldTransform * container.LocalToWorldTransform.CalcInversed();
		public Vector2 CalcPositionInSpaceOf(Widget container) => ParentWidget == null ? Position : ParentWidget.CalcTransitionToSpaceOf(container).TransformVector(Position);
		public Rectangle CalcAABBInSpaceOf(Widget container) => new Rectangle(Vector2.Zero, Size).Transform(CalcTransitionToSpaceOf(container));
		public Rectangle CalcAABBInWindowSpace() => new Rectangle(Vector2.Zero, Size).Transform(LocalToWorldTransform);
		public Vector2 CalcPositionInWindowSpace() => LocalToWorldTransform.T;
		public Vector2 WorldToLocal(Vector2 point) => LocalToWorldTransform.CalcInversed().TransformVector(point);
		public Vector2 LocalMousePosition() => WorldToLocal(Window.Current?.Input.MousePosition ?? Vector2.Zero);
		public Vector2 ContentSize => Size - new Vector2(Padding.Left + Padding.Right, Padding.Top + Padding.Bottom);
		public Vector2 ContentPosition => new Vector2(Padding.Left, Padding.Top);

		/// <summary>Makes the widget fill its parent and keeps the anchors on all four sides.</summary>
		public void ExpandToContainerWithAnchors()
		{
			if (ParentWidget != null) {
				Position = Pivot * ParentWidget.Size;
				Size = ParentWidget.Size;
			}
			Anchors = Anchors.LeftRightTopBottom;
		}

		public void CenterOnParent()
		{
			if (ParentWidget != null)
				Position = ParentWidget.Size / 2 - Size / 2 + Pivot * Size;
		}

		protected bool globallyVisible = true;
		protected bool globallyFrozen;

		protected internal virtual void RecalcGloballyVisible() => globallyVisible = Visible && (ParentWidget?.GloballyVisible ?? true);
		protected internal virtual void RecalcGloballyFrozen() => globallyFrozen = Frozen || (ParentWidget?.globallyFrozen ?? false);
		public virtual void OnSizeChanged(Vector2 sizeDelta) { }

		/// <summary>Finds the topmost visible descendant (or this widget) whose rectangle holds the point.</summary>
		public bool LocalHitTest(ref HitTestArgs args)
		{
			if (!Visible)
				return false;
			for (var i = 0; i < Nodes.Count; i++)
				if (Nodes[i] is Widget w && w.LocalHitTest(ref args))
					return true;
			if (PartialHitTest(ref args)) {
				args.Node = this;
				return true;
			}
			return false;
		}

		public bool LocalHitTest(Vector2 point)
		{
			var args = new HitTestArgs(point);
			return LocalHitTest(ref args);
		}

		protected internal override bool PartialHitTest(ref HitTestArgs args)
		{
			foreach (var p in CompoundPresenter)
				if (p.PartialHitTest(this, ref args))
					return true;
			return HitTestTarget && PartialHitTestByContents(ref args);
		}

		protected internal virtual bool PartialHitTestByContents(ref HitTestArgs args)
		{
			var local = WorldToLocal(args.Point);
			return new Rectangle(Vector2.Zero, Size).Contains(local);
		}

		protected internal virtual RenderObject GetRenderObject() => null;

		public override Node Clone()
		{
			var clone = (Widget)base.Clone();
			clone.input = null;
			return clone;
		}
	}

	[Flags]
	public enum Anchors
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 4,
		Bottom = 8,
		CenterH = 16,
		CenterV = 32,
		LeftRight = Left | Right,
		TopBottom = Top | Bottom,
		LeftRightTopBottom = Left | Right | Top | Bottom,
		Center = CenterH | CenterV,
	}

	public enum HitTestMethod
	{
		BoundingRect,
		Contents,
		Skip,
		ForceHitTest,
	}

	public enum Blending
	{
		Inherited,
		Alpha,
		Add,
		Burn,
		Darken,
		Opaque,
		PremultipliedAlpha,
		Modulate,
		None,
		Subtract,
	}

	public enum ShaderId
	{
		Inherited,
		Diffuse,
		Silhuette,
		InversedSilhuette,
		Custom,
	}

	public partial struct HitTestArgs
	{
		public Vector2 Point;
		public Node Node;
		public HitTestArgs(Vector2 point) { Point = point; Node = null; }
	}

	public partial class WidgetContext
	{
		public static WidgetContext Current { get; set; }
		public Widget Root { get; set; }
		public Node NodeUnderMouse { get; set; }
		public Node NodeCapturedByMouse { get; set; }
		public WidgetContext(Widget root = null) { Root = root; }
	}

	public partial class WidgetInput
	{
		private readonly Widget owner;
		public WidgetInput(Widget owner) { this.owner = owner; }
		public bool AcceptMouseThroughDescendants { get; set; }
		public bool AcceptMouseBeyondWidget { get; set; }
		public Vector2 MousePosition => Window.Current?.Input.MousePosition ?? Vector2.Zero;
		public Vector2 LocalMousePosition => owner.LocalMousePosition();
		public bool IsMousePressed(int button = 0) => Window.Current?.Input.IsMousePressed(button) ?? false;
		public bool WasMousePressed(int button = 0) => Window.Current?.Input.WasMousePressed(button) ?? false;
		public bool WasMouseReleased(int button = 0) => Window.Current?.Input.WasMouseReleased(button) ?? false;
		/// <summary>
		/// Keys never count as pressed and the wheel never scrolls in this stub, while Lime reads
		/// both from the window input; the mouse members above still read Window.Current when one
		/// is set.
		/// </summary>
		public bool WasKeyPressed(Key key) => false;
		public bool IsKeyPressed(Key key) => false;
		public float WheelScrollAmount => 0;
		/// <summary>
		/// Capture and release do nothing in this stub, unlike Lime, where a captured widget keeps
		/// receiving the mouse.
		/// </summary>
		public void CaptureMouse() { }
		public void ReleaseMouse() { }
	}

	public partial class Image : Widget
	{
		public Image() { }
		public Image(ITexture texture) { Texture = texture; }
		public Vector2 UV0 { get; set; }
		public Vector2 UV1 { get; set; } = Vector2.One;
		public IMaterial CustomMaterial { get; set; }
	}

	public partial class NineGrid : Widget
	{
		public float LeftOffset { get; set; }
		public float RightOffset { get; set; }
		public float TopOffset { get; set; }
		public float BottomOffset { get; set; }
	}

	public partial class DistortionMesh : Widget { }
	public partial class Movie : Widget { }
	public partial class Slider : Widget { public float Value { get; set; } public float RangeMin { get; set; } public float RangeMax { get; set; } = 100; }

	public partial class Button : Widget
	{
		public string Text { get; set; }
	}

	public enum TextOverflowMode
	{
		Default,
		Minify,
		Ellipsis,
		Ignore,
	}

	public enum HAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum VAlignment
	{
		Top,
		Center,
		Bottom,
	}

	public interface IText
	{
		string Text { get; set; }
		string DisplayText { get; }
		TextOverflowMode OverflowMode { get; set; }
		float FontHeight { get; set; }
		HAlignment HAlignment { get; set; }
		VAlignment VAlignment { get; set; }
		bool WordSplitAllowed { get; set; }
		bool Localizable { get; set; }
		bool TrimWhitespaces { get; set; }
		Rectangle MeasureText();
		void Invalidate();
	}

	/// <summary>Text widget: without fonts the measured size is an estimate (half the font height per character).</summary>
	public partial class SimpleText : Widget, IText
	{
		public event TextProcessorDelegate TextProcessor;
		public virtual string Text { get; set; }
		/// <summary>
		/// This stub returns Text unchanged, so TextProcessor handlers and Localizable have no
		/// effect, unlike Lime, which applies them to build the shown text.
		/// </summary>
		public virtual string DisplayText => Text;
		public TextOverflowMode OverflowMode { get; set; }
		public float FontHeight { get; set; } = 20;
		public float Spacing { get; set; }
		public HAlignment HAlignment { get; set; }
		public VAlignment VAlignment { get; set; }
		public bool WordSplitAllowed { get; set; }
		public bool Localizable { get; set; }
		public bool TrimWhitespaces { get; set; }
		public Color4 TextColor { get; set; } = Color4.White;
		public SerializableFont Font { get; set; }
		public int MaxLines { get; set; }
		public Rectangle MeasureText() => new Rectangle(Vector2.Zero, new Vector2((DisplayText?.Length ?? 0) * FontHeight / 2, FontHeight));
		public void Invalidate() { }

		/// <summary>Shrinks the font until the estimated text fits the widget, not below the minimal height.</summary>
		public void FitTextInsideWidgetArea(float minFontHeight = 10)
		{
			while (FontHeight > minFontHeight && MeasureText().Width > Width)
				FontHeight = Math.Max(minFontHeight, FontHeight - 1);
		}
	}

	public delegate void TextProcessorDelegate(ref string text, Widget widget);

	public partial class RichText : Widget, IText
	{
		/// <summary>
		/// This value is only stored in this stub; Lime limits the characters shown to it.
		/// </summary>
		public int MaxDisplayCharacters { get; set; } = -1;
		public event TextProcessorDelegate TextProcessor;
		public virtual string Text { get; set; }
		public virtual string DisplayText => Text;
		public TextOverflowMode OverflowMode { get; set; }
		public float FontHeight { get; set; } = 20;
		public HAlignment HAlignment { get; set; }
		public VAlignment VAlignment { get; set; }
		public bool WordSplitAllowed { get; set; }
		public bool Localizable { get; set; }
		public bool TrimWhitespaces { get; set; }
		public Rectangle MeasureText() => new Rectangle(Vector2.Zero, new Vector2((DisplayText?.Length ?? 0) * FontHeight / 2, FontHeight));
		public void Invalidate() { }
	}

	public partial class SerializableFont
	{
		public string Name { get; set; }
		public SerializableFont() { }
		public SerializableFont(string name) { Name = name; }
	}

	public partial class ScrollView
	{
		public Frame Frame { get; }
		public Frame Content { get; }
		public ScrollDirection Direction { get; set; }
		public float ScrollPosition { get; set; }
		public float MinScrollPosition => 0;
		public float MaxScrollPosition => Math.Max(0, Direction == ScrollDirection.Horizontal ? Content.Width - Frame.Width : Content.Height - Frame.Height);
		public bool ScrollWhenContentFits { get; set; } = true;
		public float ScrollToItemVelocity { get; set; }
		public float InertialScrollingStopVelocity { get; set; }
		public float InertialScrollingDamping { get; set; }
		public float BounceZoneThickness { get; set; }
		public bool CenterWhenContentFits { get; set; }
		public bool IsDragging { get; set; }
		/// <summary>The scroll position nearest to the current one that shows the whole widget.</summary>
		public float PositionToViewFully(Widget widget)
		{
			var rect = widget.CalcAABBInSpaceOf(Content);
			var horizontal = Direction == ScrollDirection.Horizontal;
			var start = horizontal ? rect.Left : rect.Top;
			var end = horizontal ? rect.Right : rect.Bottom;
			var view = horizontal ? Frame.Width : Frame.Height;
			if (start < ScrollPosition)
				return Math.Max(MinScrollPosition, start);
			if (end > ScrollPosition + view)
				return Math.Min(MaxScrollPosition, end - view);
			return ScrollPosition;
		}

		/// <summary>
		/// In this stub processChildrenFirst is ignored and no dragging or inertia is attached, so
		/// the view moves only when code sets ScrollPosition.
		/// </summary>
		public ScrollView(Frame frame, ScrollDirection direction = ScrollDirection.Vertical, bool processChildrenFirst = false)
		{
			Frame = frame;
			Direction = direction;
			Content = new Frame();
			frame.Nodes.Add(Content);
		}
	}

	public partial class ListView : ScrollView
	{
		public ListView(Frame frame, ScrollDirection direction = ScrollDirection.Vertical, bool processChildrenFirst = false) : base(frame, direction, processChildrenFirst) { }
		public void Add(Widget item) => Content.Nodes.Add(item);
		public void Insert(int index, Widget item) => Content.Nodes.Insert(index, item);
		public IList<Node> Items => Content.Nodes;
	}

	public enum ScrollDirection
	{
		Horizontal,
		Vertical,
	}

	public partial class Gesture { }

	public partial class ClickGesture : Gesture
	{
		/// <summary>
		/// This stub drops the callback, so the gesture never reports a click, unlike Lime.
		/// </summary>
		public ClickGesture(Action recognized = null) { }
	}

	public enum DragDirection
	{
		Any,
		Horizontal,
		Vertical,
	}

	public partial class DragGesture : Gesture
	{
		public int ButtonIndex { get; }
		public DragDirection Direction { get; }
		public bool Exclusive { get; }
		public float DragThreshold { get; set; }
		public DragGesture(int buttonIndex = 0, DragDirection direction = DragDirection.Any, bool exclusive = false, float dragThreshold = 5)
		{
			ButtonIndex = buttonIndex;
			Direction = direction;
			Exclusive = exclusive;
			DragThreshold = dragThreshold;
		}
		/// <summary>
		/// In this stub IsRecognizing, IsChanging, WasEnded and WasBegan always give false, and
		/// Began, Changing and Ended are never raised, so a drag never starts.
		/// </summary>
		public bool IsRecognizing() => false;
		public event Action Began;
		public event Action Changing;
		public event Action Ended;
		public Vector2 MousePressPosition { get; set; }
		public Vector2 MousePosition { get; set; }
		public Vector2 TotalDragDistance => MousePosition - MousePressPosition;
		public bool IsChanging() => false;
		public bool WasEnded() => false;
		public bool WasBegan() => false;
	}

	public interface ILayout { }
	public partial class LayoutCell { }

	public partial class LayoutConstraints { }

	public partial class LayoutManager
	{
		public static LayoutManager Instance { get; } = new LayoutManager();
		/// <summary>
		/// This stub does nothing here, so Layout and LayoutCell never move or resize widgets,
		/// unlike Lime, which arranges them.
		/// </summary>
		public void Layout() { }
	}

	public partial class WindowWidget : Frame
	{
		public IWindow Window { get; }
		public WindowWidget(IWindow window)
		{
			Window = window;
			var manager = CreateManager(LayoutManager.Instance, new WidgetContext(this));
			manager.AddRoot(this);
		}

		protected virtual NodeManager CreateManager(LayoutManager layoutManager, WidgetContext widgetContext) => new NodeManager();
		protected virtual void Render(RenderObjectList renderObjects) => renderObjects.Render();
		public WindowRect GetViewport() => new WindowRect { Width = (int)(Window?.ClientSize.X ?? Width), Height = (int)(Window?.ClientSize.Y ?? Height) };
	}

	public partial struct Viewport
	{
		public WindowRect Rect;
		public Viewport(WindowRect rect) { Rect = rect; }
	}
}
