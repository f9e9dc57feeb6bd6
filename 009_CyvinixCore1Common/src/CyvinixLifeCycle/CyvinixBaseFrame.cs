/*
 * Defines a scene frame that a serialized flag can switch off, and that passes lifecycle events to
 * consumers registered before the build. The constructor installs a private relay component built
 * on CyvinixComponent. While the frame is in game, that component's hooks call the overridable
 * OnUpdating, OnUpdated and OnAnimated methods. Consumers receive OnBuilt, OnAnimated and
 * OnInGameChanged in registration order. With TanEnabled false, the frame is globally hidden and
 * frozen and is not reported as in game. In-game changes reach consumers only when the value
 * differs from the last one seen.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Exception = System.Exception;
using Yuzu;

namespace Cyvinix.Core1.Common.CyvinixLifeCycle
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/")]
	public partial class CyvinixBaseFrame : Frame, ICyvinixLifeCycleProvider, IsInGamePattern.Entity, OnRootChangedPattern.IOnRootChangedHandler
	{

		/// <summary>
		/// The relay component the constructor installs; being readonly, it can only be assigned
		/// through ReplaceBehaviour during construction.
		/// </summary>
		private readonly UpdatesComponent currentUpdatesComponent;
		/// <summary>
		/// Null until the first check, so the first root or in-game notification always reaches
		/// OnInGameChanged, even when the result is false.
		/// </summary>
		private bool? lastKnownIsInGame;
		private bool isBuilt;
		/// <summary>
		/// Created on the first RegConsumer call; while it stays null, every broadcast loop is
		/// skipped.
		/// </summary>
		private List<ICyvinixLifeCycleConsumer> lifeCycleConsumers = null;
		
		private bool tanEnabled = true;
		[YuzuMember]
		public bool TanEnabled 
		{ 
			get => tanEnabled;
			[Obsolete("Yuzu Only")]
			set
			{ 
				// Only a real change marks visibility and frozen state dirty and notifies in-game
				// listeners; assigning the current value does nothing.
				if (tanEnabled != value)
				{
					tanEnabled = value;
					PropagateDirtyFlags(DirtyFlags.GlobalVisibility | DirtyFlags.GlobalFrozen);
					ForceFilterNodes();
					IsInGamePattern.NotifyInGameChangedRecursively(this);
				}
			}
		}
		
		/// <summary>
		/// A disabled frame never counts as in game to IsInGamePattern, whatever the first check
		/// returns.
		/// </summary>
		bool IsInGamePattern.Entity.IsInGame 
			=> IsInGamePattern.IsInGame(this, true) && TanEnabled;

		/// <summary>
		/// Conatructs a new frame with a specified starting position in parent's coordinate space.
		/// </summary>
		public CyvinixBaseFrame() : this(Vector2.Zero) {}

		public CyvinixBaseFrame(Vector2 position) : base(position) {
			// The storage is still null here, so ReplaceBehaviour only creates and adds the relay.
			ReplaceBehaviour(() => new UpdatesComponent(this), ref currentUpdatesComponent);
		}
		
		/// <summary>
		/// The base recalculation runs first so a disabled flag overrides the visibility inherited
		/// from the parent chain.
		/// </summary>
		protected override void RecalcGloballyVisible() {
			base.RecalcGloballyVisible();
			if (!TanEnabled) {
				globallyVisible = false;
			}
		}
		
		/// <summary>
		/// Same order as visibility: a disabled frame ends up frozen whatever state it inherits.
		/// </summary>
		protected override void RecalcGloballyFrozen() {
			base.RecalcGloballyFrozen();
			if (!TanEnabled) {
				globallyFrozen = true;
			}
		}

		protected void NotifyAnimatedPropertyChanged() {
			currentUpdatesComponent.NotifyAnimatedPropertyChanged();
		}

		/// <summary>
		/// Returns true only when the value changed, and in that case the relay's after-animation
		/// stage is woken so OnAnimated runs again.
		/// </summary>
		protected bool SetAnimatedField<T>(ref T field, in T newValue) {
			return currentUpdatesComponent.SetAnimatedField(ref field, newValue);
		}

		protected virtual void OnUpdating(float delta) {
		}

		protected virtual void OnUpdated(float delta) {
		}

		/// <summary>
		/// isBuilt is set before consumers are told, so a consumer registering from its own OnBuilt
		/// throws.
		/// </summary>
		protected override void OnBuilt() {
			isBuilt = true;
			base.OnBuilt();
			if (lifeCycleConsumers != null) {
				foreach (var consumer in lifeCycleConsumers) {
					consumer.OnBuilt();
				}
			}
		}
		
		protected virtual void OnAnimated() {
			if (lifeCycleConsumers != null) {
				foreach (var consumer in lifeCycleConsumers) {
					consumer.OnAnimated();
				}
			}
		}

		protected virtual void OnInGameChanged()
		{
			if (lifeCycleConsumers != null) {
				foreach (var consumer in lifeCycleConsumers) {
					consumer.OnInGameChanged();
				}
			}
		}

		/// <summary>
		/// Checks the in-game state without the TanEnabled condition of the interface property and
		/// fires only on a change; for calls yielding false, false, true it fires on the first and
		/// third only.
		/// </summary>
		private void TryNotifyInGameChanged()
		{
			var newValue = IsInGamePattern.IsInGame(this, false);
			if (lastKnownIsInGame == newValue) {
				return;
			}

			lastKnownIsInGame = newValue;
			OnInGameChanged();
		}

		/// <summary>
		/// Removes any component already held in the storage before adding the new one, so at most
		/// one relay made through it is attached.
		/// </summary>
		private void ReplaceBehaviour(Func<UpdatesComponent> factory, ref UpdatesComponent componentStorage) {
			if (componentStorage != null) {
				Components.Remove(componentStorage);
				componentStorage = null;
			}
			componentStorage = factory();
			Components.Add(componentStorage);
		}
		
		/// <summary>
		/// Unserialized relay owned by the frame; because it overrides OnUpdate, OnLateUpdate and
		/// OnAnimated, its base class adds matching stage hooks to the frame while in game, and
		/// each hook calls back into the frame.
		/// </summary>
		[NodeComponentDontSerialize]
		private class UpdatesComponent : CyvinixComponent<UpdatesComponent> {
			private readonly CyvinixBaseFrame owner;
			
			public UpdatesComponent(CyvinixBaseFrame owner) {
				this.owner = owner;
			}

			protected override void OnUpdate(float delta) {
				base.OnUpdate(delta);
				owner.OnUpdating(delta);
			}

			protected override void OnLateUpdate(float delta) {
				base.OnLateUpdate(delta);
				owner.OnUpdated(delta);
			}

			protected override void OnAnimated() {
				base.OnAnimated();
				owner.OnAnimated();
			}
		}

		void OnRootChangedPattern.IOnRootChangedHandler.OnRootChanged()
		{
			TryNotifyInGameChanged();
		}
		
		void IsInGamePattern.Entity.OnInGameChanged()
		{
			TryNotifyInGameChanged();
		}

		bool ICyvinixLifeCycleProvider.isOnAnimatedSupported() {
			return true;
		}

		/// <summary>
		/// A consumer is appended and then given this frame through OnRegistered; this works only
		/// until OnBuilt.
		/// </summary>
		void ICyvinixLifeCycleProvider.RegConsumer(ICyvinixLifeCycleConsumer consumer) {
			if (isBuilt) {
				throw new Exception("Use ICyvinixLifeCycleConsumer and ICyvinixLifeCycleProvider only in constructor");
			}
			if (lifeCycleConsumers == null) {
				lifeCycleConsumers = new List<ICyvinixLifeCycleConsumer>();
			}
			lifeCycleConsumers.Add(consumer);
			consumer.OnRegistered(this);
		}

		Node ICyvinixLifeCycleProvider.GetOwner() {
			return this;
		}

		bool ICyvinixLifeCycleProvider.IsInGame() {
			return IsInGamePattern.IsInGame(this, false);
		}

		bool ICyvinixLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue) {
			return this.SetAnimatedField(ref field, newValue);
		}

	}
}
