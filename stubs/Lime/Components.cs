// Stand-in for the Lime engine: node components, behaviours, update stages and the node manager that runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lime
{
	public partial class Component
	{
	}

	public partial class NodeComponent : Component, IDisposable, IAnimable
	{
		private Node owner;

		IAnimable IAnimable.Owner { get => Owner; set { } }

		public Node Owner
		{
			get => owner;
			internal set {
				if (owner == value)
					return;
				var old = owner;
				owner = value;
				OnOwnerChanged(old);
			}
		}

		protected virtual void OnOwnerChanged(Node oldOwner)
		{
		}

		public virtual NodeComponent Clone()
		{
			var c = (NodeComponent)MemberwiseClone();
			c.owner = null;
			return c;
		}

		public virtual void Dispose()
		{
		}

		public static bool IsSerializable(Type type) => type.GetCustomAttributes(typeof(NodeComponentDontSerializeAttribute), true).Length == 0;

		protected internal virtual void OnBeforeNodeSerialization() { }
		protected internal virtual void OnAfterNodeSerialization() { }
	}

	/// <summary>A component that the node manager starts, updates at its stage each frame and stops.</summary>
	public partial class BehaviorComponent : NodeComponent
	{
		internal bool Started;
		public bool Suspended { get; private set; }

		protected internal virtual void Start() { }
		protected internal virtual void Stop(Node owner) { }
		protected internal virtual void Update(float delta) { }
		internal virtual void RunUpdate(float delta) => Update(delta);
		protected internal virtual void OnBuilt() { }
		public virtual void OnTrigger(string property, object value, double animationTimeCorrection = 0) { }

		public void Suspend() => Suspended = true;
		public void Resume() => Suspended = false;

		internal Type Stage => GetType().GetCustomAttribute<UpdateStageAttribute>(true)?.StageType ?? typeof(EarlyUpdateStage);

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			if (Started && oldOwner != null) {
				Started = false;
				Stop(oldOwner);
			}
		}
	}

	/// <summary>Legacy behaviour name kept by the engine.</summary>
	public partial class NodeBehavior : BehaviorComponent
	{
		public new virtual void Update(float delta) { }
		internal override void RunUpdate(float delta) => Update(delta);
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public partial class UpdateStageAttribute : Attribute
	{
		public readonly Type StageType;
		public UpdateStageAttribute(Type stageType) { StageType = stageType; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public partial class NodeComponentDontSerializeAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public partial class AllowedComponentOwnerTypesAttribute : Attribute
	{
		public readonly Type[] Types;
		public AllowedComponentOwnerTypesAttribute(params Type[] types) { Types = types; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public partial class AllowOnlyOneComponentAttribute : Attribute { }

	public partial class PreEarlyUpdateStage { }
	public partial class EarlyUpdateStage { }
	public partial class PostEarlyUpdateStage { }
	public partial class AfterAnimationStage { }
	public partial class PreLateUpdateStage { }
	public partial class LateUpdateStage { }
	public partial class PostLateUpdateStage { }
	/// <summary>Marks the point in the stage order where animations advance.</summary>
	public partial class AnimationStage { }

	public interface IUpdatableNode
	{
		void OnUpdate(float delta);
	}

	/// <summary>Calls OnUpdate of an IUpdatableNode owner each frame.</summary>
	[NodeComponentDontSerialize]
	public partial class UpdatableNodeBehavior : BehaviorComponent
	{
		protected internal override void Update(float delta) => (Owner as IUpdatableNode)?.OnUpdate(delta);
	}

	public partial class NodeComponentCollection : IEnumerable<NodeComponent>
	{
		private readonly Node owner;
		private readonly List<NodeComponent> list = new List<NodeComponent>();
		public NodeComponentCollection(Node owner) { this.owner = owner; }
		public int Count => list.Count;

		public void Add(NodeComponent component)
		{
			if (component.Owner != null)
				throw new Lime.Exception("Component is already added to '{0}'", component.Owner.ToString());
			list.Add(component);
			component.Owner = owner;
		}

		public bool Remove(NodeComponent component)
		{
			if (!list.Remove(component))
				return false;
			component.Owner = null;
			return true;
		}

		public bool Remove<T>() where T : NodeComponent
		{
			var c = Get<T>();
			return c != null && Remove(c);
		}

		public void RemoveAll<T>() where T : NodeComponent
		{
			foreach (var c in list.OfType<T>().ToList())
				Remove(c);
		}

		public void Clear()
		{
			foreach (var c in list.ToList())
				Remove(c);
		}

		/// <summary>Removes components of the same type and adds this one.</summary>
		public void Replace<T>(T component) where T : NodeComponent
		{
			foreach (var c in list.Where(c => c.GetType() == component.GetType()).ToList())
				Remove(c);
			Add(component);
		}

		public T Get<T>() where T : class => list.OfType<T>().FirstOrDefault();
		public NodeComponent Get(Type type) => list.FirstOrDefault(type.IsInstanceOfType);
		public bool TryGet<T>(out T result) where T : class => (result = Get<T>()) != null;
		public T GetOrAdd<T>() where T : NodeComponent, new()
		{
			var c = list.OfType<T>().FirstOrDefault();
			if (c == null)
				Add(c = new T());
			return c;
		}
		public bool Contains<T>() where T : class => list.OfType<T>().Any();
		public bool Contains(NodeComponent c) => list.Contains(c);
		public IEnumerable<T> GetAll<T>() => list.OfType<T>();
		public List<NodeComponent>.Enumerator GetEnumerator() => list.GetEnumerator();
		IEnumerator<NodeComponent> IEnumerable<NodeComponent>.GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	/// <summary>
	/// Runs a tree of nodes: each frame the stages run in order; behaviours of a stage are updated
	/// and animations advance at the animation stage.
	/// </summary>
	public partial class NodeManager
	{
		public readonly List<Node> RootNodes = new List<Node>();
		public readonly List<Type> Stages = new List<Type> {
			typeof(PreEarlyUpdateStage), typeof(EarlyUpdateStage), typeof(PostEarlyUpdateStage),
			typeof(AnimationStage), typeof(AfterAnimationStage),
			typeof(PreLateUpdateStage), typeof(LateUpdateStage), typeof(PostLateUpdateStage),
		};
		public static event HierarchyChangedEventHandler GlobalHierarchyChanged;
		public static NodeManager Current { get; set; }

		public void AddRoot(Node node)
		{
			RootNodes.Add(node);
			node.Manager = this;
			NotifyBuilt(node);
		}

		public void RemoveRoot(Node node)
		{
			RootNodes.Remove(node);
			node.Manager = null;
		}

		private static void NotifyBuilt(Node node)
		{
			node.OnBuilt();
			foreach (var b in node.Components.OfType<BehaviorComponent>().ToList())
				b.OnBuilt();
			foreach (var n in node.Nodes.ToList())
				NotifyBuilt(n);
		}

		public void Update(float delta)
		{
			foreach (var root in RootNodes.ToList())
				RunStages(root, delta, Stages);
		}

		/// <summary>Updates a subtree outside of (or within) a manager with the default stage order.</summary>
		internal static void UpdateSubtree(Node node, float delta)
		{
			RunStages(node, delta, node.Manager?.Stages ?? new NodeManager().Stages);
		}

		private static void RunStages(Node root, float delta, List<Type> stages)
		{
			foreach (var stage in stages.ToList()) {
				if (stage == typeof(AnimationStage)) {
					root.AdvanceAnimationsRecursive(delta);
					continue;
				}
				if (stage == typeof(EarlyUpdateStage)) {
					// Each node of the subtree raises its Updating (the root's is raised by Node.Update).
					foreach (var node in root.Descendants.ToList())
						node.RaiseUpdating(delta);
					RunTasks(root, delta, n => n.Tasks);
				}
				if (stage == typeof(LateUpdateStage))
					RunTasks(root, delta, n => n.LateTasks);
				foreach (var node in root.SelfAndDescendants.ToList()) {
					foreach (var b in node.Components.OfType<BehaviorComponent>().ToList()) {
						if (b.Owner != node)
							continue;
						if (!b.Started) {
							b.Started = true;
							b.Start();
						}
						if (!b.Suspended && b.Stage == stage && b.Owner == node)
							b.RunUpdate(delta);
					}
				}
			}
		}

		private static void RunTasks(Node root, float delta, Func<Node, TaskList> list)
		{
			foreach (var node in root.SelfAndDescendants.ToList())
				list(node).Update(delta);
		}

		internal static void RaiseGlobalHierarchyChanged(HierarchyChangedEventArgs args) => GlobalHierarchyChanged?.Invoke(args);
	}
}
