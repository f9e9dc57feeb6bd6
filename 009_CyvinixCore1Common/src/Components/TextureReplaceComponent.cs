/*
 * Swaps the diffuse texture on 3D meshes found inside the owner's animation host. Each Element
 * names a node by Id and gives a texture. When that node is a Mesh3D, the element remembers every
 * submesh's material, installs a clone carrying the new texture, and can later put the originals
 * back. The component makes itself the owner of the element list and re-points the elements when
 * its own owner changes. A FillStateHelper, keyed by in-game, built and serialization flags,
 * reverts and reapplies all elements on fill and reverts them on clean.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components;

[TangerineRegisterComponent]
[TangerineMenuPath("Value Acceptors/")]
[TangerineTooltip("[Art]\n" +
                  "Позволяет анимировать текстуру у 3d модели. Спрайты для анимации должны лежать в отдельных атласах,\n" +
                  "например сделать для них WrapMode = Repeat.\n\n" +
                  "Allows to animate texture of 3d model. Sprites for animation should be in separate atlases,\n" +
                  "for example, make them WrapMode = Repeat.")]
[AllowedComponentOwnerTypes(typeof(Model3D), typeof(Node3D), typeof(Viewport3D))]
public class TextureReplaceComponent : CitronComponent<TextureReplaceComponent>
{
	public class Element : IAnimable
	{
		/// <summary>
		/// Resolved relative to the animation host of the element's Owner; the Id setter keeps the
		/// reference's Id in step.
		/// </summary>
		private readonly NodeReference<Node> nodeRef = new(string.Empty);

		/// <summary>
		/// Pairs each changed submesh with its original material. ApplyIfNecessary fills it and
		/// RevertChanges empties it.
		/// </summary>
		private readonly List<KeyValuePair<Submesh3D, IMaterial>> oldMaterials = new();

		private IAnimable owner;
		private string id;
		private ITexture diffuseTexture;

		public bool WasApplied { get; private set; }

		public IAnimable Owner
		{
			get => owner;
			// Reverting before the switch restores meshes found through the old owner, and
			// applying afterwards looks the node up through the new one.
			set
			{
				owner?.UnbindAnimators();
				RevertChanges();
				owner = value;
				owner?.UnbindAnimators();
				ApplyIfNecessary();
			}
		}

		public Node Node
		{
			get
			{
				// No Id or no owner means no node, so ApplyIfNecessary does nothing.
				if (string.IsNullOrEmpty(id) || owner == null)
				{
					return null;
				}

				var animationHost = (Node)Owner.GetAnimationHost();
				if (animationHost == null)
				{
					return null;
				}

				return nodeRef.GetNode(animationHost);
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Id нода из 3д модели, к которой применяется текстура.\n\nId of node in the 3d model.")]
		public string Id
		{
			get => id;
			set
			{
				if (id != value)
				{
					RevertChanges();
					id = value;
					nodeRef.Id = id;
					ApplyIfNecessary();
				}
			}
		}

		[YuzuMember]
		[TangerineTooltip("Путь к текстуре, на которую будет произведена замена. Должна лежать в отдельным атласе.\n" +
						  "Например, можно сделать WrapMode = Repeat.\n\n" +
						  "The path to the texture to replace with. Should be in a separate atlas.\n" +
						  "For example, can do WrapMode = Repeat.")]
		public ITexture DiffuseTexture
		{
			get => diffuseTexture;
			set
			{
				if (diffuseTexture != value)
				{
					RevertChanges();
					diffuseTexture = value;
					ApplyIfNecessary();
				}
			}
		}

		/// <summary>
		/// Does nothing unless the node is a Mesh3D and no change is applied yet, so repeated calls
		/// do not stack clones.
		/// </summary>
		public void ApplyIfNecessary()
		{
			if (Node is Mesh3D mesh && !WasApplied)
			{
				foreach (var submesh in mesh.Submeshes)
				{
					oldMaterials.Add(new KeyValuePair<Submesh3D, IMaterial>(submesh, submesh.Material));
					submesh.Material = ModifyMaterial(submesh.Material);
				}

				WasApplied = true;
			}
		}

		public void RevertChanges()
		{
			if (WasApplied)
			{
				foreach (var (submesh, material) in oldMaterials)
				{
					submesh.Material = material;
				}

				oldMaterials.Clear();
				WasApplied = false;
			}
		}

		private IMaterial ModifyMaterial(IMaterial oldMaterial)
		{
			// Each submesh gets its own clone, so the original material object is not altered. A
			// null or stub texture leaves the clone with its original texture.
			var material = Cloner.Clone(oldMaterial);
			if (DiffuseTexture != null && !DiffuseTexture.IsStubTexture)
			{
				SetTexture(material, DiffuseTexture);
			}

			return material;
		}

		private void SetTexture(IMaterial material, ITexture texture)
		{
			// Only CommonMaterial is handled; any other material type throws
			// ArgumentOutOfRangeException.
			if (material is CommonMaterial commonMaterial)
			{
				commonMaterial.DiffuseTexture = texture;
			}
			else
			{
				throw new ArgumentOutOfRangeException();
			}
		}
	}

	[YuzuMember]
	public AnimableList<Element> Elements { get; }

	private enum Flags
	{
		OnInGame,
		OnBuilt,
		Serialization,
	}

	private readonly FillStateHelper<Flags> fillStateHelper;

	public TextureReplaceComponent()
	{
		// The list is owned by the component, so elements whose Owner is this list can reach an
		// animation host.
		var elements = new AnimableList<Element>();
		((Animable)elements).Owner = this;
		Elements = elements;
		fillStateHelper = new FillStateHelper<Flags>(
			true,
			false,
			onFillState: OnFillState,
			onStartState: null,
			onCleanState: OnCleanState
		);
		// The Serialization flag starts set and is cleared only between OnBeforeNodeSerialization
		// and OnAfterNodeSerialization.
		fillStateHelper.Start(Flags.Serialization);
	}

	protected override void OnOwnerChanged(Node oldOwner)
	{
		base.OnOwnerChanged(oldOwner);
		if (oldOwner != null)
		{
			foreach (var element in Elements)
			{
				element.Owner = null;
			}
		}

		if (Owner != null)
		{
			foreach (var element in Elements)
			{
				// Elements get the list, not the component, as their Owner. Each assignment
				// reverts first and then tries to apply again.
				element.Owner = Elements;
			}
		}
	}

	protected override void OnBuilt()
	{
		base.OnBuilt();
		fillStateHelper.Start(Flags.OnBuilt);
	}

	protected override void OnInGameOwnerChanged()
	{
		base.OnInGameOwnerChanged();
		if (Owner?.IsInGame() == true)
		{
			fillStateHelper.Start(Flags.OnInGame);
		}
		else
		{
			fillStateHelper.Stop(Flags.OnInGame);
		}
	}

	protected override void OnBeforeNodeSerialization()
	{
		fillStateHelper.Stop(Flags.Serialization);
	}

	protected override void OnAfterNodeSerialization()
	{
		fillStateHelper.Start(Flags.Serialization);
	}

	private void OnCleanState()
	{
		foreach (var element in Elements)
		{
			element.RevertChanges();
		}
	}

	/// <summary>
	/// Every element is reverted before any is applied. Because ApplyIfNecessary skips elements
	/// already applied, this makes each one rebuild from the current node and texture.
	/// </summary>
	private void OnFillState(bool animated)
	{
		foreach (var element in Elements)
		{
			element.RevertChanges();
		}

		foreach (var element in Elements)
		{
			element.ApplyIfNecessary();
		}
	}
}
