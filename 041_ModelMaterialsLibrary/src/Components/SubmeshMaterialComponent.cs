/*
 * Puts a material from a subclass's GetMaterial onto Mesh3D submeshes under the owner and restores
 * the originals when it is removed. If Nodes has elements, each element changes only its
 * referenced node and that node's descendants, and keeps its own originals. Otherwise the owner
 * mesh and each descendant mesh whose Id is not listed in ExceptNodes are changed, and the
 * originals go into oldMaterials. The wasApplied flag makes Start and Update apply only once.
 * RemoveMaterial restores the originals and clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;

namespace ModelMaterialsLibrary.Components
{
	[AllowedComponentOwnerTypes(typeof(Viewport3D), typeof(Node3D))]
	[AllowOnlyOneComponent]
	public abstract class SubmeshMaterialComponent : NodeBehavior
	{
		private MaterialAnimable<Element> nodes;

		/// <summary>
		/// True after an apply, or after the attach callback clears materials on purpose; false
		/// after RemoveMaterial, which makes Start or Update apply again.
		/// </summary>
		private bool wasApplied;

		[YuzuMember]
		public MaterialAnimable<Element> Nodes
		{
			get => nodes;
			private set
			{
				if (nodes != value) {
					if (nodes != null) {
						foreach (var item in nodes) {
							item.Owner = null;
						}
					}

					nodes = value;
					// Elements call this through their previous owner; with one element left, it
					// falls back to the whole-subtree, non-strict path.
					nodes.ReapplyMaterialsOnDetach = () =>
					{
						if (nodes.Count == 1 && this.Owner != null) {
							SetMaterial(takeInAccountScopeStrict: false);
						}
					};
					// Clears whole-subtree materials when an element attaches to an empty list;
					// setting wasApplied stops Update from applying them again.
					nodes.ReapplyMaterialsOnAttach = () =>
					{
						if (nodes.Count == 0 && this.Owner != null) {
							RemoveMaterial();
							wasApplied = true;
						}
					};

					if (nodes != null) {
						nodes.MaterialGetter = GetMaterial;
						// A node passes only if no ExceptNodes element has its Id: with ids {A, B}
						// and node A, Where counts 1 against 2, so the result is false.
						nodes.CanApplyMaterialToNode = (n) => ExceptNodes.Where(i => i.Id != n.Id).Count() == ExceptNodes.Count();
						foreach (var item in nodes) {
							item.Owner = nodes;
						}
					}
				}
			}
		}
		private MaterialAnimable<Element> exceptNodes;

		[YuzuMember]
		public MaterialAnimable<Element> ExceptNodes
		{
			get => exceptNodes;
			private set
			{
				if (exceptNodes != value) {
					if (exceptNodes != null) {
						foreach (var item in exceptNodes) {
							item.Owner = null;
						}
					}

					exceptNodes = value;

					if (exceptNodes != null) {
						// Finds the record whose replacement is the submesh's current material,
						// removes it and hands back the original; this reverts excluded meshes.
						// ToList lets the loop remove from the list.
						exceptNodes.MaterialGetter = (currentMaterial) =>
						{
							var component = exceptNodes.Owner as SubmeshMaterialComponent;
							foreach (var item in component.oldMaterials.ToList()) {
								if (item.newMaterial == currentMaterial) {
									component.oldMaterials.Remove(item);
									return item.oldMaterial;
								}
							}

							return currentMaterial;
						};
						// The reverse filter: an excluded element may touch a node only if Nodes
						// does not list it.
						exceptNodes.CanApplyMaterialToNode = (n) => Nodes.Where(i => i.Id != n.Id).Count() == Nodes.Count();
						foreach (var item in exceptNodes) {
							item.Owner = exceptNodes;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each tuple is submesh, original and replacement, stored for the whole-subtree path.
		/// </summary>
		private readonly List<(Submesh3D submesh, IMaterial oldMaterial, IMaterial newMaterial)> oldMaterials = new List<(Submesh3D, IMaterial, IMaterial)>();

		protected abstract IMaterial GetMaterial(IMaterial oldMaterial);

		public SubmeshMaterialComponent()
		{
			// Owner is set before the property setter installs the callbacks; the ExceptNodes
			// getter casts that Owner back to this component.
			Nodes = new MaterialAnimable<Element> { Owner = this };
			ExceptNodes = new MaterialAnimable<Element> { Owner = this };
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			if (oldOwner != null) {
				RemoveMaterial();
			}

			// Clearing each element's owner makes it revert its own submeshes.
			if (oldOwner != null) {
				foreach (var item in Nodes) {
					item.Owner = null;
				}
				foreach (var item in ExceptNodes) {
					item.Owner = null;
				}
			}
		}

		public override void Update(float delta)
		{
			base.Update(delta);
			if (!wasApplied) {
				SetMaterial();
			}
		}

		/// <summary>
		/// In strict mode with Nodes filled, setting each element's Owner again makes it revert and
		/// reapply itself.
		/// </summary>
		protected virtual void SetMaterial(bool takeInAccountScopeStrict = true)
		{
			// Originals go back first; if not, oldMaterials would record the last replacement as
			// the original.
			RemoveMaterial(takeInAccountScopeStrict);


			if (Nodes.Any() && takeInAccountScopeStrict) {
				foreach (var item in Nodes) {
					item.Owner = Nodes;
				}
			} else {
				var mesh3D = Owner as Mesh3D;
				if (mesh3D != null && ExceptNodes.All(i => i.Id != mesh3D.Id)) {
					SetMaterialForSubmeshes(mesh3D, takeInAccountScopeStrict);
				}
				foreach (var mesh in Owner.Descendants.OfType<Mesh3D>()) {
					if (ExceptNodes.All(i => i.Id != mesh.Id)) {
						SetMaterialForSubmeshes(mesh, takeInAccountScopeStrict);
					}
				}
			}
			wasApplied = true;
		}

		private void SetMaterialForSubmeshes(Mesh3D mesh, bool takeInAccountScopeStrict)
		{
			// Non-strict calls skip this check and depend on the caller's filter.
			if (ExceptNodes.Any(n => n.Id == mesh.Id) && takeInAccountScopeStrict) {
				return;
			}

			foreach (var key in mesh.Submeshes) {
				var material = GetMaterial(key.Material);
				oldMaterials.Add((key, key.Material, material));
				key.Material = material;
			}
		}

		protected override void Start()
		{
			base.Start();
			if (!wasApplied) {
				SetMaterial();
			}
		}

		/// <summary>
		/// Puts back the original materials so the generated ones are not saved; the next Update
		/// applies them again.
		/// </summary>
		protected override void OnBeforeNodeSerialization()
		{
			RemoveMaterial();
		}

		private void RemoveMaterial(bool takeInAccountScopeStrict = true)
		{
			// The non-strict path leaves element ownership alone because it runs from inside an
			// element's owner change.
			if(takeInAccountScopeStrict) {
				foreach (var item in Nodes) {
					item.Owner = null;
				}
			}

			foreach ((Submesh3D submesh, IMaterial oldMaterial, IMaterial newMaterial) in oldMaterials) {
				submesh.Material = oldMaterial;
			}
			oldMaterials.Clear();
			wasApplied = false;
		}

		/// <summary>
		/// List that carries the callbacks the component installs; elements read them through
		/// IMaterialAnimable.
		/// </summary>
		public class MaterialAnimable<T> : AnimableList<T>, IMaterialAnimable
		{
			public Func<IMaterial, IMaterial> MaterialGetter { get; set; }
			public Func<Node, bool> CanApplyMaterialToNode { get; set; }

			public Action ReapplyMaterialsOnAttach { get; set; }

			public Action ReapplyMaterialsOnDetach { get; set; }
		}

		public interface IMaterialAnimable : IAnimable
		{
			Func<IMaterial, IMaterial> MaterialGetter { get; set; }
			Func<Node, bool> CanApplyMaterialToNode { get; set; }

			Action ReapplyMaterialsOnAttach { get; set; }

			Action ReapplyMaterialsOnDetach { get; set; }
		}

		/// <summary>
		/// Points to a node by Id, resolved from the owner's animation host, and keeps its own
		/// original materials.
		/// </summary>
		public class Element : IAnimable
		{
			private NodeReference<Node> nodeRef = new NodeReference<Node>(string.Empty);
			private IAnimable owner;

			private string id;

			private List<(Submesh3D submesh, IMaterial material)> oldMaterials = new List<(Submesh3D, IMaterial)>();

			private IMaterial GetMaterial(IMaterial originalMaterial)
			{
				return (owner as IMaterialAnimable).MaterialGetter(originalMaterial);
			}

			private void ReapplyMaterialsOnAttach()
			{
				(owner as IMaterialAnimable)?.ReapplyMaterialsOnAttach?.Invoke();
			}

			private void ReapplyMaterialsOnDetach()
			{
				(owner as IMaterialAnimable)?.ReapplyMaterialsOnDetach?.Invoke();
			}

			private bool CheckNode(Node node)
			{
				// With no filter installed, every node passes.
				return (this.owner as IMaterialAnimable).CanApplyMaterialToNode?.Invoke(node) ?? true;
			}

			public IAnimable Owner
			{
				get => owner;
				set
				{
					owner?.UnbindAnimators();

					// Reverts and runs the detach callback while the old owner is still set, then
					// attaches to the new owner and applies.
					RevertChanges();
					ReapplyMaterialsOnDetach();


					owner = value;

					owner?.UnbindAnimators();

					ReapplyMaterialsOnAttach();
					SetMaterial();
				}
			}

			public Node Node
			{
				get
				{
					if (string.IsNullOrEmpty(id) || owner == null) {
						return null;
					}
					var node = (Node)Owner.GetAnimationHost();
					if (node == null) {
						return null;
					}
					return nodeRef.GetNode(node);
				}
			}

			[YuzuMember]
			public string Id
			{
				get => id;
				set
				{
					if (id != value) {
						// Reverts under the old Id before it resolves the new node.
						RevertChanges();
						id = value;
						nodeRef.Id = id;
						SetMaterial();
					}
				}
			}

			public IAnimable Clone()
			{
				var clone = (Element)MemberwiseClone();
				// A clone gets its own reference and an empty originals list and has no owner, so
				// it never restores the source's submeshes.
				clone.nodeRef = new NodeReference<Node>(clone.id);
				clone.oldMaterials = new List<(Submesh3D, IMaterial)>();
				clone.owner = null;
				return clone;
			}

			public void RevertChanges()
			{
				foreach (var item in oldMaterials) {
					item.submesh.Material = item.material;
				}
				oldMaterials.Clear();
			}

			public void SetMaterial()
			{
				RevertChanges();
				// Covers the node itself if it is a mesh, then every descendant mesh, each
				// filtered by CheckNode.
				if (Node != null) {
					var mesh = Node as Mesh3D;
					if (mesh != null && CheckNode(Node)) {
						foreach (var submesh in mesh.Submeshes) {
							oldMaterials.Add((submesh, submesh.Material));
							submesh.Material = GetMaterial(submesh.Material);
						}
					}
					foreach (var item in Node.Descendants.OfType<Mesh3D>()) {
						if (CheckNode(item)) {
							foreach (var submesh in item.Submeshes) {
								oldMaterials.Add((submesh, submesh.Material));
								submesh.Material = GetMaterial(submesh.Material);
							}
						}
					}
				}
			}
		}
	}
}
