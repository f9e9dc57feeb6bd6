// Stand-in for the Lime engine: the node tree (parents, children, ids, lookup, components, update).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lime
{
	public partial class Node : IDisposable, IAnimable, IAnimationHost, IRenderChainBuilder
	{
		private NodeManager manager;
		public string Id { get; set; }
		public string Tag { get; set; }
		public string ContentsPath { get; set; }
		public Node Parent { get; internal set; }
		public NodeList Nodes { get; private set; }
		public NodeComponentCollection Components { get; private set; }
		public AnimationCollection Animations { get; private set; }
		public AnimatorCollection Animators { get; private set; }
		public TaskList Tasks { get; private set; }
		public TaskList LateTasks { get; private set; }
		public IPresenter Presenter { get; set; }
		public IPresenter PostPresenter { get; set; }
		public CompoundPresenter CompoundPresenter { get; private set; } = new CompoundPresenter();
		public CompoundPresenter CompoundPostPresenter { get; private set; } = new CompoundPresenter();
		public IRenderChainBuilder RenderChainBuilder { get; set; }
		public float AnimationSpeed { get; set; } = 1;
		public int Layer { get; set; }
		public string Trigger { get; set; }
		public List<Gesture> Gestures { get; } = new List<Gesture>();
		/// <summary>Called at the start of Update with the frame's delta.</summary>
		public event Action<float> Updating;
		public float EffectiveAnimationSpeed => AnimationSpeed * (Parent?.EffectiveAnimationSpeed ?? 1);
		public bool GloballyFrozen { get { for (var n = this; n != null; n = n.Parent) if (n is Widget w && w.Frozen) return true; return false; } }
		public bool HitTestTarget { get; set; }
		public object UserData { get; set; }
		public Node NextSibling => Parent == null ? null : Parent.Nodes.ElementAtOrDefault(Parent.Nodes.IndexOf(this) + 1);

		public Node()
		{
			Nodes = new NodeList(this);
			Components = new NodeComponentCollection(this);
			Animations = new AnimationCollection(this);
			Animators = new AnimatorCollection(this);
			Tasks = new TaskList(this);
			LateTasks = new TaskList(this);
			RenderChainBuilder = this;
		}

		/// <summary>The manager of the tree this node belongs to (set on the root).</summary>
		public NodeManager Manager
		{
			get => manager ?? Parent?.Manager;
			internal set => manager = value;
		}

		public Widget AsWidget => this as Widget;
		public Node3D AsNode3D => this as Node3D;
		IAnimable IAnimable.Owner { get => Parent; set { } }
		Node IAnimationHost.OwnerNode => this;
		public Node OwnerNode => this;

		public Animation DefaultAnimation
		{
			get
			{
				var a = Animations.Find(null);
				if (a == null) {
					a = new Animation();
					Animations.Insert(0, a);
				}
				return a;
			}
		}

		public string CurrentAnimation
		{
			get => DefaultAnimation.RunningMarkerId;
			set => TryRunAnimation(value);
		}

		public bool IsRunning
		{
			get => DefaultAnimation.IsRunning;
			set => DefaultAnimation.IsRunning = value;
		}

		public double AnimationTime
		{
			get => DefaultAnimation.Time;
			set => DefaultAnimation.Time = value;
		}

		public int AnimationFrame
		{
			get => DefaultAnimation.Frame;
			set => DefaultAnimation.Frame = value;
		}

		public Node GetRoot()
		{
			var n = this;
			while (n.Parent != null)
				n = n.Parent;
			return n;
		}

		public bool DescendantOf(Node node)
		{
			for (var p = Parent; p != null; p = p.Parent)
				if (p == node)
					return true;
			return false;
		}

		public bool DescendantOrThis(Node node) => this == node || DescendantOf(node);

		public IEnumerable<Node> Descendants
		{
			get
			{
				foreach (var child in Nodes.ToList()) {
					yield return child;
					foreach (var d in child.Descendants)
						yield return d;
				}
			}
		}

		public IEnumerable<Node> SelfAndDescendants => new[] { this }.Concat(Descendants);
		public IEnumerable<Node> Ancestors { get { for (var p = Parent; p != null; p = p.Parent) yield return p; } }

		/// <summary>Finds a descendant by id; a path like "a/b" walks down step by step.</summary>
		public Node TryFindNode(string path)
		{
			if (path == null)
				return null;
			if (path.Contains('/')) {
				Node n = this;
				foreach (var part in path.Split('/')) {
					n = n.TryFindNode(part);
					if (n == null)
						return null;
				}
				return n;
			}
			foreach (var d in Descendants)
				if (d.Id == path)
					return d;
			return null;
		}

		public Node FindNode(string path) => TryFindNode(path) ?? BlankChild<Node>(path) ?? throw new Lime.Exception("'{0}' not found for '{1}'", path, ToString());
		public T Find<T>(string id) where T : Node => TryFind<T>(id) ?? BlankChild<T>(id) ?? throw new Lime.Exception("'{0}' of type {1} not found for '{2}'", id, typeof(T).Name, ToString());
		public T TryFind<T>(string id) where T : Node => TryFindNode(id) as T;
		public bool TryFind<T>(string id, out T node) where T : Node => (node = TryFind<T>(id)) != null;
		public T Find<T>(string format, params object[] args) where T : Node => Find<T>(string.Format(format, args));

		public void AddNode(Node node) => Nodes.Add(node);
		public void PushNode(Node node) => Nodes.Insert(0, node);

		public void Unlink() => Parent?.Nodes.Remove(this);

		public void UnlinkAndDispose()
		{
			Unlink();
			Dispose();
		}

		public virtual void Dispose()
		{
			foreach (var n in Nodes.ToList())
				n.Dispose();
			Tasks.Stop();
			LateTasks.Stop();
		}

		/// <summary>Deep copy through the serializer-free path: fields of the same type are copied, children and components cloned.</summary>
		public virtual Node Clone()
		{
			var clone = (Node)MemberwiseClone();
			clone.Parent = null;
			clone.manager = null;
			clone.Nodes = new NodeList(clone);
			clone.Components = new NodeComponentCollection(clone);
			clone.Animations = new AnimationCollection(clone);
			clone.Animators = new AnimatorCollection(clone);
			clone.Tasks = new TaskList(clone);
			clone.LateTasks = new TaskList(clone);
			clone.CompoundPresenter = new CompoundPresenter();
			clone.CompoundPostPresenter = new CompoundPresenter();
			clone.RenderChainBuilder = RenderChainBuilder == this ? clone : RenderChainBuilder;
			foreach (var a in Animations)
				clone.Animations.Add(a.Clone());
			foreach (var a in Animators)
				clone.Animators.Add(a.Clone());
			foreach (var n in Nodes)
				clone.Nodes.Add(n.Clone());
			foreach (var c in Components)
				if (c.GetType().GetCustomAttributes(typeof(NodeComponentDontSerializeAttribute), true).Length == 0)
					clone.Components.Add(c.Clone());
			return clone;
		}

		public T Clone<T>() where T : Node => (T)Clone();

		public virtual bool TryRunAnimation(string markerId, string animationId = null)
		{
			return Animations.TryFind(animationId, out var a) && a.TryRun(markerId);
		}

		/// <summary>
		/// Runs the marker; a blank placeholder has no animations, so there a missing one is a warning and an empty
		/// run: the marker stands at the first frame with a stop, so the animation stops (and says so) on the next update.
		/// </summary>
		public Animation RunAnimation(string markerId, string animationId = null)
		{
			if (Animations.TryFind(animationId, out var a) && a.TryRun(markerId))
				return a;
			if (!InsideBlank())
				throw new Lime.Exception("Unknown animation '{0}' or marker '{1}' in node '{2}'", animationId, markerId, ToString());
			Logger.Write("Warning: no animation '{0}' or marker '{1}' in the blank placeholder's node '{2}'", animationId, markerId, ToString());
			if (a == null)
				Animations.Add(a = new Animation { Id = animationId });
			if (markerId != null && a.Markers.TryFind(markerId) == null)
				a.Markers.Add(new Marker(markerId, 0, MarkerAction.Stop));
			a.TryRun(markerId);
			return a;
		}

		public bool IsAnimationRunning(string animationId = null) => Animations.TryFind(animationId, out var a) && a.IsRunning;

		/// <summary>Advances animations, tasks and behaviours of this subtree.</summary>
		public virtual void Update(float delta)
		{
			delta *= AnimationSpeed;
			Updating?.Invoke(delta);
			NodeManager.UpdateSubtree(this, delta);
		}

		internal void RaiseUpdating(float delta) => Updating?.Invoke(delta);

		/// <summary>Moves the animations of this node and all descendants forward; with no delta it only applies their current frames.</summary>
		public void AdvanceAnimationsRecursive(float delta = 0)
		{
			foreach (var a in Animations.ToList())
				a.Advance(delta * AnimationSpeed);
			foreach (var n in Nodes.ToList())
				n.AdvanceAnimationsRecursive(delta * AnimationSpeed);
		}

		/// <summary>Called once the scene this node belongs to is built (loaded or put under a manager).</summary>
		protected internal virtual void OnBuilt() { }

		/// <summary>Tells the node and its behaviours that the scene is built.</summary>
		protected void NotifyOnBuilt()
		{
			OnBuilt();
			foreach (var b in Components.OfType<BehaviorComponent>().ToList())
				b.OnBuilt();
		}

		/// <summary>Takes the children and animations of another node in place of its own.</summary>
		public void ReplaceContent(Node content)
		{
			Nodes.Clear();
			Animations.Clear();
			foreach (var n in content.Nodes.ToList()) {
				n.Unlink();
				Nodes.Add(n);
			}
			foreach (var a in content.Animations.ToList()) {
				content.Animations.Remove(a);
				Animations.Add(a);
			}
		}

		public virtual void OnTrigger(string property, object value, double animationTimeCorrection = 0) { }

		protected void PropagateDirtyFlags(DirtyFlags flags)
		{
			if (this is Widget w) {
				w.RecalcGloballyVisible();
				w.RecalcGloballyFrozen();
			}
		}

		protected void ForceFilterNodes() { }

		/// <summary>Removes the behaviour held in the field (if any) and adds a new one made by the factory.</summary>
		protected void ReplaceBehaviour<T>(Func<T> factory, ref T field) where T : NodeComponent
		{
			if (field != null)
				Components.Remove(field);
			field = factory();
			Components.Add(field);
		}

		public virtual void AddToRenderChain(RenderChain chain)
		{
		}

		public virtual void Render()
		{
		}

		public virtual void LoadExternalScenes()
		{
		}

		protected internal virtual bool PartialHitTest(ref HitTestArgs args) => false;

		protected internal virtual void OnParentChanged(Node oldParent)
		{
		}

		internal void RaiseHierarchyChanged(Node oldParent)
		{
			OnParentChanged(oldParent);
			NodeManager.RaiseGlobalHierarchyChanged(oldParent == null
				? new HierarchyChangedEventArgs(HierarchyAction.Attaching, Parent, this)
				: new HierarchyChangedEventArgs(HierarchyAction.Detaching, oldParent, this));
		}

		public override string ToString() => $"{GetType().Name} '{Id}'";

		/// <summary>True for a scene that the bundle lacks and that a blank placeholder stands for.</summary>
		private bool blank;

		/// <summary>
		/// A node required by name inside a blank placeholder: the scene would hold it, so a blank placeholder
		/// of the asked type stands in, made on the first look-up and kept (each step of a path a Frame, the last
		/// the asked type); a clone of it is blank too. Outside a blank placeholder there is none.
		/// </summary>
		private T BlankChild<T>(string path) where T : Node
		{
			if (!InsideBlank())
				return null;
			var parent = this;
			var steps = path.Split('/');
			foreach (var step in steps.Take(steps.Length - 1))
				parent = parent.TryFindNode(step) ?? parent.AddBlankChild(new Frame(), step);
			return parent.TryFind<T>(steps[^1]) ?? parent.AddBlankChild(Blank<T>(), steps[^1]);
		}

		private T AddBlankChild<T>(T child, string id) where T : Node
		{
			child.blank = true;
			child.Id = id;
			AddNode(child);
			return child;
		}

		internal bool InsideBlank() => Ancestors.Prepend(this).Any(node => node.blank);

		/// <summary>A blank node of the asked type; a scene asked as a plain node or widget is a blank frame, as a scene's root is.</summary>
		private static T Blank<T>() where T : Node =>
			typeof(T).IsAssignableFrom(typeof(Frame)) ? (T)(Node)new Frame() : (T)Activator.CreateInstance(typeof(T), true);

		/// <summary>
		/// Reads a scene file of the current asset bundle through the serializer. The game's art and scenes are
		/// not here: a scene, frame or fragment that the bundle lacks loads as a blank placeholder of the asked
		/// type (the instance given, if any), wherever its folder, as a load of a scene that holds none of the
		/// type's members: the serializer reads an empty object into it, so its after-deserialization methods
		/// run, and a serialized member of a plain class (IsPlainClass) that is null after construction holds a
		/// default instance of its type first, as a required node inside a blank is a blank child. A type of the
		/// game's own that derives straight from Frame is data that the game keeps as a frame (a description,
		/// settings, a quest day), not a scene: a missing one throws, as any other missing file.
		/// </summary>
		public static Node Load(string path) => Load<Node>(path);

		/// <summary>
		/// A member type that a blank placeholder fills with a default instance where it is null, as a helper
		/// the scene would fill and the code calls unchecked: a plain class (straight from object, not a
		/// collection) with a public parameterless constructor.
		/// </summary>
		private static bool IsPlainClass(Type type) =>
			type.BaseType == typeof(object) && !type.IsAbstract && !typeof(IEnumerable).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;

		public static T Load<T>(string path, T instance = null, bool ignoreExternals = false) where T : Node
		{
			var type = instance?.GetType() ?? typeof(T);
			if (!AssetBundle.Current.FileExists(path) && (type.Assembly == typeof(Node).Assembly || type.BaseType != typeof(Frame))) {
				Logger.Write("Scene '{0}' is not in the bundle: a blank placeholder stands for it", path);
				var placeholder = instance ?? Blank<T>();
				placeholder.blank = true;
				placeholder.ContentsPath = path;
				foreach (var item in Yuzu.Metadata.Meta.Get(placeholder.GetType(), InternalPersistence.Instance.YuzuCommonOptions).Items)
					if (item.SetValue != null && IsPlainClass(item.Type) && item.GetValue(placeholder) == null)
						item.SetValue(placeholder, Activator.CreateInstance(item.Type));
				return InternalPersistence.Instance.ReadObject<T>(path, new System.IO.MemoryStream("{}"u8.ToArray()), placeholder);
			}
			using var stream = AssetBundle.Current.OpenFile(path);
			var node = InternalPersistence.Instance.ReadObject<T>(path, stream, instance);
			node.ContentsPath = path;
			return node;
		}

		public static Node CreateFromAssetBundle(string path) => Load(path);
	}

	public partial class NodeList : IList<Node>, IReadOnlyList<Node>
	{
		private readonly Node owner;
		private readonly List<Node> list = new List<Node>();
		public NodeList(Node owner) { this.owner = owner; }
		public int Count => list.Count;
		public bool IsReadOnly => false;
		public Node this[int index]
		{
			get => list[index];
			set { RemoveAt(index); Insert(index, value); }
		}

		public void Add(Node node) => Insert(list.Count, node);
		public void AddRange(IEnumerable<Node> nodes) { foreach (var n in nodes.ToList()) Add(n); }
		public void Push(Node node) => Insert(0, node);

		public void Insert(int index, Node node)
		{
			if (node.Parent != null)
				throw new Lime.Exception("Can't add node '{0}': it already has a parent", node.ToString());
			list.Insert(index, node);
			node.Parent = owner;
			node.RaiseHierarchyChanged(null);
		}

		public bool Remove(Node node)
		{
			if (!list.Remove(node))
				return false;
			node.Parent = null;
			node.RaiseHierarchyChanged(owner);
			return true;
		}

		public void RemoveAt(int index) => Remove(list[index]);
		public void RemoveRange(int index, int count) { foreach (var n in list.GetRange(index, count)) Remove(n); }

		public void Clear()
		{
			foreach (var n in list.ToList())
				Remove(n);
		}

		/// <summary>Moves a child to another index without unlinking it.</summary>
		public void Move(int oldIndex, int newIndex)
		{
			var n = list[oldIndex];
			list.RemoveAt(oldIndex);
			list.Insert(newIndex, n);
		}

		public void Swap(int a, int b) => (list[a], list[b]) = (list[b], list[a]);
		public int IndexOf(Node node) => list.IndexOf(node);
		public bool Contains(Node node) => list.Contains(node);
		public void CopyTo(Node[] array, int index) => list.CopyTo(array, index);
		public List<Node>.Enumerator GetEnumerator() => list.GetEnumerator();
		IEnumerator<Node> IEnumerable<Node>.GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	public enum HierarchyAction
	{
		Attaching,
		Detaching,
	}

	public partial class HierarchyChangedEventArgs : EventArgs
	{
		public readonly HierarchyAction Action;
		public readonly Node Parent;
		public readonly Node Child;
		public HierarchyChangedEventArgs(HierarchyAction action, Node parent, Node child) { Action = action; Parent = parent; Child = child; }
	}

	public delegate void HierarchyChangedEventHandler(HierarchyChangedEventArgs args);

	public partial class Frame : Widget, IUpdatableNode
	{
		public Frame() { }
		public Frame(Vector2 position) { Position = position; }
		public Frame(string path) { ContentsPath = path; }
		public virtual void OnUpdate(float delta) { }
		public static Frame CreateSubframe(string path) => new Frame(path);
	}

	[Flags]
	public enum DirtyFlags
	{
		None = 0,
		LocalTransform = 1,
		GlobalTransform = 2,
		GlobalVisibility = 4,
		GlobalFrozen = 8,
		Color = 16,
		All = ~0,
	}

	public enum ClipMethod
	{
		None,
		ScissorTest,
		StencilTest,
		NoRender,
	}

	public enum RenderTarget
	{
		None,
		A,
		B,
		C,
		D,
	}

	public partial class Node3D : Node
	{
		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; } = Quaternion.Identity;
		public Vector3 Scale { get; set; } = Vector3.One;
		public bool Visible { get; set; } = true;
		public Color4 Color { get; set; } = Color4.White;
		public Matrix44 LocalTransform => Matrix44.Transformation(Scale, Rotation, Position);
		/// <summary>Local transform times those of the 3D parents, up to the viewport.</summary>
		public Matrix44 GlobalTransform => Parent is Node3D p ? LocalTransform * p.GlobalTransform : LocalTransform;
		public Matrix44 GlobalTransformInverse => GlobalTransform.CalcInvertedAffine();
		public Viewport3D Viewport => Ancestors.OfType<Viewport3D>().FirstOrDefault();
	}

	public partial class Mesh3D : Node3D
	{
		public List<Submesh3D> Submeshes { get; } = new List<Submesh3D>();
	}

	public partial class Submesh3D
	{
		public List<Node3D> Bones { get; } = new List<Node3D>();
		public IMaterial Material { get; set; }
	}

	public partial class Model3D : Node3D
	{
	}

	public partial class Viewport3D : Widget
	{
		/// <summary>No camera stands here: the projection is orthographic, 3D X and Y being the viewport's local space.</summary>
		public Vector3 WorldToScreenPoint(Vector3 point) => new Vector3(LocalToWorldTransform.TransformVector((Vector2)point), point.Z);
	}
}
