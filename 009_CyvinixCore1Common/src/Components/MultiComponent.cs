/*
 * Generic node component that holds a serialized list of members and passes lifecycle events on to
 * them. Build is relayed to every member, and each owner change or in-game owner change hands the
 * current owner node to every member. When constructed with updatable true, it creates an
 * EarlyUpdate component that calls Update on each member; this is added to the owner in Start and
 * removed in Stop. The nested list lets members reach the component's node and built state.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public class MultiComponent<Member> : CitronComponent<MultiComponent<Member>>
		where Member : MultiComponentMember
	{
		private bool isBuilt;
		/// <summary>
		/// Null unless constructed with updatable true; Start and Stop check for this.
		/// </summary>
		private readonly EarlyUpdate<Member> earlyUpdateComponent;
		[YuzuMember] public LocalAnimableList Members { get; private set; }
		public MultiComponent(bool updatable = false)
		{
			Members = new LocalAnimableList(this);
			if (updatable)
			{
				earlyUpdateComponent = new EarlyUpdate<Member>(OnUpdateInner);
			}
		}
		private void OnUpdateInner(float delta)
		{
			foreach (var member in Members)
			{
				member.Update(delta);
			}
		}
		protected override void Start()
		{
			base.Start();
			if (earlyUpdateComponent != null)
			{
				Owner.Components.Add(earlyUpdateComponent);
			}
		}
		protected override void Stop(Node owner)
		{
			base.Stop(owner);
			if (earlyUpdateComponent != null)
			{
				// Uses the owner argument, which is where Start added it, rather than the current
				// Owner.
				owner.Components.Remove(earlyUpdateComponent);
			}
		}
		protected override void OnBuilt()
		{
			// Read through LocalAnimableList.IsBuilt, so members added to the list after this
			// point call their own OnBuilt on insertion.
			isBuilt = true;
			base.OnBuilt();
			foreach (var member in Members)
			{
				member.OnBuilt();
			}
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
            ResetOwner(Owner);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			ResetOwner(Owner);
		}

		private void ResetOwner(Node owner)
		{
			foreach (var member in Members)
			{
				member.ProvideOwner(owner);
			}
		}

		public class LocalAnimableList : AnimableList<Member>, IOwnerProvider
		{
			private readonly MultiComponent<Member> ownerComponent;
			/// <summary>
			/// False while the list has no owning component.
			/// </summary>
			bool IOwnerProvider.IsBuilt => ownerComponent?.isBuilt ?? false;

			public LocalAnimableList(MultiComponent<Member> ownerComponent)
			{
				this.ownerComponent = ownerComponent;
			}

			public Node GetOwner() => ownerComponent.Owner;
		}
	}
}
