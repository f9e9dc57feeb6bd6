using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;

namespace Cyvinix.Core1.Common.Components;

/// <summary>
/// A basic component that allows batching (see <see cref="BatchableMaterialComponent{T}"/> implementation).
/// </summary>
[AllowedComponentOwnerTypes(typeof(IMaterialComponentOwner))]
[AllowOnlyOneComponent]
public class BatchableMaterialComponent : CitronComponent<BatchableMaterialComponent>
{
}

/// <summary>
/// A component that sets its material on the owner and reuses an already registered equal material instead,
/// so that owners with equal materials share one instance and can be batched into one draw call.
/// </summary>
public class BatchableMaterialComponent<T> : BatchableMaterialComponent where T : IMaterial, new()
{
	/// <summary>
	/// The materials registered since the last PreEarlyUpdate. If an equal material is already here,
	/// it is used instead of the component's own material.
	/// </summary>
	private static readonly List<T> registeredMaterials = new();

	/// <summary>
	/// Clears the registered materials on each PreEarlyUpdate.
	/// </summary>
	[NodeComponentDontSerialize]
	[AllowOnlyOneComponent]
	private class CacheCleanerBehaviour : CitronComponent<CacheCleanerBehaviour>
	{
		/// <summary>
		/// Each frame starts with an empty cache, so materials registered in an earlier frame are
		/// not reused.
		/// </summary>
		protected override void OnPreEarlyUpdate(float delta)
		{
			registeredMaterials.Clear();
			base.OnPreEarlyUpdate(delta);
		}
	}

	protected bool IsLocalEnabled = true;
	protected readonly T LocalMaterial = new();

	private Lime.IMaterial savedCustomMaterial;
	private CacheCleanerBehaviour cacheCleaner;

	/// <summary>
	/// The owner's own material is restored on detach and saved on attach, so removing the
	/// component undoes its effect.
	/// </summary>
	protected override void OnOwnerChanged(Node oldOwner)
	{
		base.OnOwnerChanged(oldOwner);
		if (oldOwner != null)
		{
			((IMaterialComponentOwner)oldOwner).Material = savedCustomMaterial;
		}

		if (Owner != null)
		{
			savedCustomMaterial = ((IMaterialComponentOwner)Owner).Material;
		}
	}

	protected override void Start()
	{
		base.Start();
		cacheCleaner = new CacheCleanerBehaviour();
		// Replace keeps only one cleaner per owner.
		Owner.Components.Replace(cacheCleaner);
		FillStateInner();
	}

	protected override void Stop(Node owner)
	{
		base.Stop(owner);
		owner.Components.Remove(cacheCleaner);
		cacheCleaner = null;
	}

	protected override void OnPreLateUpdate(float delta)
	{
		FillStateInner();
		base.OnPreLateUpdate(delta);
	}

	private void FillStateInner()
	{
		if (Owner == null)
		{
			return;
		}

		var materialComponentOwner = (IMaterialComponentOwner)Owner;
		if (!IsLocalEnabled)
		{
			materialComponentOwner.Material = savedCustomMaterial;
			return;
		}

		// Linear search: the first equal material registered this frame wins, and this owner uses
		// that shared instance, which makes equal owners batchable.
		foreach (var material in registeredMaterials)
		{
			var localMaterial = LocalMaterial;
			if (localMaterial.Equals(material))
			{
				materialComponentOwner.Material = material;
				return;
			}
		}

		// LocalMaterial is registered here, so components that come later this frame and hold
		// equal values will reuse it.
		registeredMaterials.Add(LocalMaterial);
		materialComponentOwner.Material = LocalMaterial;
	}
}
