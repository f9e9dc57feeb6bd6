/*
 * Base for list members. When inserted into a list that is an IOwnerProvider, a member gets
 * OnBuilt if that provider is already built, then receives the provider's node. The node is held
 * weakly, so GetNodeOwner returns null when none was set or it was collected.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public abstract class MultiComponentMember : Lime.Animable
	{
		private WeakReference<Node> ownerReference;
		
		protected sealed override void OnOwnerChanged(IAnimable previousOwner)
		{
			base.OnOwnerChanged(previousOwner);
			// An explicit cast, so an Owner that is not an IOwnerProvider throws here; a null
			// Owner gives no OnBuilt and a null node.
			if (((IOwnerProvider)Owner)?.IsBuilt ?? false)
			{
				OnBuilt();
			}
			ProvideOwner(((IOwnerProvider)Owner)?.GetOwner());
		}

		internal void ProvideOwner(Node owner)
        {
			// A null owner clears the reference; OnOwnerChanged runs on every call, even if the
			// node is the same.
			ownerReference = owner == null ? null : new WeakReference<Node>(owner);
			OnOwnerChanged();
		}

		protected Node GetNodeOwner()
		{
			if (ownerReference == null)
			{
				return null;
			}
			else
			{
				ownerReference.TryGetTarget(out var owner);
				return owner;
			}
		}

		protected virtual void OnOwnerChanged()
		{
		}

		public virtual void OnBuilt()
		{
		}

		public virtual void Update(float delta)
		{
		}
	}
}
