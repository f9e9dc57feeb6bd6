/*
 * Turns a BehaviorComponent into a set of optional, staged update hooks. When its owner enters the
 * game, it checks the runtime type by reflection and adds one CitronBehaviorComponent to the owner
 * for each hook the type overrides. When the owner leaves, it removes exactly those components
 * from the node they were added to. In-game changes arrive from owner changes, root changes and
 * IsInGamePattern, and they act only when the value differs from the last one seen. OnAnimated is
 * driven by a self-suspending AfterAnimationUpdate component, which SetAnimatedField and
 * NotifyAnimatedPropertyChanged wake.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.CyvinixLifeCycle
{
	
	/// <summary>
	/// Temp class to support BehaviorComponent modifications. 
	/// Most of the overrides a done for old code so it is not so efficient.
	/// In case this class is called too much, redesign class and components inside.
	/// </summary>
	public partial class CyvinixComponent<C> : BehaviorComponent, ICyvinixLifeCycleProvider, IsInGamePattern.Entity, OnRootChangedPattern.IOnRootChangedHandler where C : CyvinixComponent<C> {
		/// <summary>
		/// Components added to the owner by RegBehaviours; UnregBehaviours detaches this list and
		/// sets it to null, and RegBehaviours recreates it lazily.
		/// </summary>
		private List<CitronBehaviorComponent> registeredComponents = new List<CitronBehaviorComponent>();
		private List<ICyvinixLifeCycleConsumer> lifeCycleConsumers = null;
		private bool isBuilt;
		/// <summary>
		/// The node the hooks were added to, kept so they can be removed from that node after Owner
		/// has changed.
		/// </summary>
		private Node registeredForOwner = null;
		/// <summary>
		/// Set only when an OnAnimated hook is registered; while null, the resume calls below do
		/// nothing.
		/// </summary>
		private AfterAnimationUpdate afterAnimationUpdate = null;
		/// <summary>
		/// Null until the first check, so the first owner or root notification always runs
		/// OnInGameOwnerChanged.
		/// </summary>
		private bool? lastKnownIsInGame;
		
		/// <summary>
		/// Without an owner the component is never in game.
		/// </summary>
		bool IsInGamePattern.Entity.IsInGame => Owner != null && IsInGamePattern.IsInGame(Owner, false);

		/// <summary>
		/// In case animation does not happend, call this method to push call an OnAnimated
		/// </summary>
		public void NotifyAnimatedPropertyChanged() {
			// Resumes only a suspended component, so the next after-animation stage runs
			// OnAnimated once.
			if (afterAnimationUpdate?.Suspended ?? false) {
				afterAnimationUpdate?.Resume();
			}
		}
		
		public bool SetAnimatedField<T>(ref T field, in T newValue) {
			// When TrySetField returns true the after-animation stage is woken so OnAnimated runs
			// in the next cycle; otherwise nothing is resumed and false is returned.
			if (ReferenceExtensions.TrySetField(ref field, in newValue)) {
				if (afterAnimationUpdate?.Suspended ?? false) {
					afterAnimationUpdate?.Resume();
				}
				return true;
			}
			return false;
		}
		
		protected virtual void OnPreEarlyUpdate(float delta) {}
		protected virtual void OnUpdate(float delta) {}
		protected virtual void OnPostEarlyUpdate(float delta) {}
		protected virtual void OnPreAfterAnimationUpdate(float delta) {}
		/// <summary>
		/// Called only by AfterAnimationUpdate; subclasses reach this stage by overriding
		/// OnAnimated.
		/// </summary>
		private void OnAfterAnimationUpdate() {
			OnAnimated();
		}
		protected virtual void OnPostAfterAnimationUpdate(float delta) {}
		protected virtual void OnPreLateUpdate(float delta) {}
		protected virtual void OnLateUpdate(float delta) {}
		protected virtual void OnPostLateUpdate(float delta) {}
		protected virtual void OnPostPostLateUpdate(float delta) {}
		protected virtual void OnAnimated() {
			if (lifeCycleConsumers != null) {
				foreach (var consumer in lifeCycleConsumers) {
					consumer.OnAnimated();
				}
			}
		}
		/// <summary>
		/// isBuilt is set before consumers hear OnBuilt, which closes RegConsumer from then on.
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

		/// <summary>
		/// Consumers get OnOwnerChanged first; the in-game recheck that follows may add or remove
		/// hooks and then send OnInGameChanged.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner) {
			base.OnOwnerChanged(oldOwner);
			if (lifeCycleConsumers != null) {
				foreach (var consumer in lifeCycleConsumers) {
					consumer.OnOwnerChanged();
				}
			}
			TryNotifyInGameOwnerChanged();
		}

		public override string ToString() {
			return $"{GetType().Name} in {Owner}";
		}

		private void TryNotifyInGameOwnerChanged()
		{
			// Example: on the first call with no owner, null differs from false, so
			// OnInGameOwnerChanged runs, and UnregBehaviours returns early because no owner was
			// recorded.
			var newValue = Owner != null && IsInGamePattern.IsInGame(Owner, false);
			if(lastKnownIsInGame == newValue){
				return;
			}
			
			lastKnownIsInGame = newValue;
			OnInGameOwnerChanged();
		}

		void OnRootChangedPattern.IOnRootChangedHandler.OnRootChanged()
		{
			TryNotifyInGameOwnerChanged();
		}
		
		void IsInGamePattern.Entity.OnInGameChanged()
		{
			TryNotifyInGameOwnerChanged();
		}
		
		
		bool ICyvinixLifeCycleProvider.isOnAnimatedSupported() {
			// Reports support when the hook component exists or when the runtime type overrides
			// OnAnimated; the override answer is cached in onAnimatedOverriden.
			return afterAnimationUpdate != null || IsMethodOverriden(nameof(OnAnimated), ref onAnimatedOverriden);
		}

		void ICyvinixLifeCycleProvider.RegConsumer(ICyvinixLifeCycleConsumer consumer) {
			// Consumers must register before OnBuilt; any later call throws.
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
			return Owner;
		}

		bool ICyvinixLifeCycleProvider.IsInGame() {
			var owner = Owner;
			if (owner == null) {
				return false;
			}
			return IsInGamePattern.IsInGame(owner, false);
		}

		bool ICyvinixLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue) {
			return this.SetAnimatedField(ref field, newValue);
		}

		/// <summary>
		/// Sealed so subclasses cannot run per-frame code through Update and must use the staged
		/// hooks instead.
		/// </summary>
		protected sealed override void Update(float delta) {
			base.Update(delta);
		}
		
		protected virtual void OnInGameOwnerChanged() {
			var owner = Owner;
			// Hooks follow the live owner state rather than the cached flag, and consumers are
			// told only after the hooks have been added or removed.
			if (owner != null && IsInGamePattern.IsInGame(owner, false)) {
				RegBehaviours();
			} else {
				UnregBehaviours();
			}
			if (lifeCycleConsumers != null) {
				foreach (var consumer in lifeCycleConsumers) {
					consumer.OnInGameChanged();
				}
			}
		}

		private void RegBehaviours() {
			// Remembered so UnregBehaviours removes the hooks from this node even if Owner changes
			// later.
			registeredForOwner = Owner;

			#region PreEarlyUpdate
			if (IsMethodOverriden(nameof(OnPreEarlyUpdate), ref preEarlyUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PreEarlyUpdate<CyvinixComponent<C>>(OnPreEarlyUpdate);
				// The list is null after UnregBehaviours, so each stage block recreates it before
				// adding.
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
			
			#region Update
			if (IsMethodOverriden(nameof(OnUpdate), ref earlyUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.EarlyUpdate<CyvinixComponent<C>>(OnUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
			
			#region PostEarlyUpdate
			if (IsMethodOverriden(nameof(OnPostEarlyUpdate), ref postEarlyUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PostEarlyUpdate<CyvinixComponent<C>>(OnPostEarlyUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
			
			#region PreAfterAnimationUpdate
			if (IsMethodOverriden(nameof(OnPreAfterAnimationUpdate), ref preAfterAnimationUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PreAfterAnimationUpdate<CyvinixComponent<C>>(OnPreAfterAnimationUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
			
			#region OnAnimated
			// Unlike the other stages, OnAnimated is wrapped in the private AfterAnimationUpdate,
			// which is stored in afterAnimationUpdate so the resume calls can reach it.
			if (IsMethodOverriden(nameof(OnAnimated), ref onAnimatedOverriden)) {
				var behaviour = new AfterAnimationUpdate(this);
				afterAnimationUpdate = behaviour;
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
			
			#region PostAfterAnimationUpdate
			if (IsMethodOverriden(nameof(OnPostAfterAnimationUpdate), ref postAfterAnimationUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PostAfterAnimationUpdate<CyvinixComponent<C>>(OnPostAfterAnimationUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
			
			#region PreLateUpdate
			if (IsMethodOverriden(nameof(OnPreLateUpdate), ref preLateUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PreLateUpdate<CyvinixComponent<C>>(OnPreLateUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion

			#region LateUpdate
			if (IsMethodOverriden(nameof(OnLateUpdate), ref lateUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.LateUpdate<CyvinixComponent<C>>(OnLateUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion

			#region PostLateUpdate
			if (IsMethodOverriden(nameof(OnPostLateUpdate), ref postLateUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PostLateUpdate<CyvinixComponent<C>>(OnPostLateUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion

			#region PostPostLateUpdate
			if (IsMethodOverriden(nameof(OnPostPostLateUpdate), ref postPostLateUpdateOverriden)) {
				var behaviour = new CitronBehaviorComponentLibrary.PostPostLateUpdate<CyvinixComponent<C>>(OnPostPostLateUpdate);
				if (registeredComponents == null) {
					registeredComponents = new List<CitronBehaviorComponent>();
				}
				registeredComponents.Add(behaviour);
				Owner.Components.Add(behaviour);
			}
			#endregion
		}

		private void UnregBehaviours() {
			var oldOwner = registeredForOwner;
			// Both fields are cleared before the loop, so a later RegBehaviours starts with a
			// fresh list and the current Owner.
			registeredForOwner = null;
			var oldRegisteredComponents = registeredComponents;
			registeredComponents = null;
			if (oldRegisteredComponents == null || oldOwner == null) {
				//It could be null when game has been build when this component is not in game yet
				return;
			}
			foreach (var component in oldRegisteredComponents) {
				oldOwner.Components.Remove(component);
			}
		}

		/// <summary>
		/// Cached tri-state: 0 means unchecked, 1 overridden, 2 not overridden; reflection runs
		/// only while the field is 0.
		/// </summary>
		private bool IsMethodOverriden(string methodName, ref int overridenField){
			if (overridenField == 0) {
				// GetType() is the runtime type, so a non-public instance method declared below
				// CyvinixComponent<C> counts as overridden; a subclass overriding only OnUpdate
				// gets 1 for OnUpdate and 2 for every other hook.
				overridenField = GetType().GetMethod(
								methodName, 
								System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
					)?.DeclaringType != typeof(CyvinixComponent<C>) ? 1 : 2;
			}
			return overridenField == 1;
		}
		#region OnBehaviours evaluated
		/// <summary>
		/// Static fields of a generic class exist once per closed type CyvinixComponent&lt;C&gt;,
		/// and ThreadStatic gives each thread its own copy, so reflection runs once per C on each
		/// thread.
		/// </summary>
		[ThreadStatic]
		private static int preEarlyUpdateOverriden;
		[ThreadStatic]
		private static int earlyUpdateOverriden;
		[ThreadStatic]
		private static int postEarlyUpdateOverriden;
		[ThreadStatic]
		private static int preAfterAnimationUpdateOverriden;
		[ThreadStatic]
		private static int onAnimatedOverriden;
		[ThreadStatic]
		private static int postAfterAnimationUpdateOverriden;
		[ThreadStatic]
		private static int preLateUpdateOverriden;
		[ThreadStatic]
		private static int lateUpdateOverriden;
		[ThreadStatic]
		private static int postLateUpdateOverriden;
		[ThreadStatic]
		private static int postPostLateUpdateOverriden;
		#endregion

		#region Components

		/// <summary>
		/// Runs in AfterAnimationStage and is not serialized, because RegBehaviours creates it at
		/// run time.
		/// </summary>
		[NodeComponentDontSerialize]
		[UpdateStage(typeof(AfterAnimationStage))]
		private class AfterAnimationUpdate : CitronBehaviorComponent {
			private readonly CyvinixComponent<C> owner;
			public AfterAnimationUpdate(CyvinixComponent<C> owner) {
				this.owner = owner;
			}
			
			/// <summary>
			/// Starting in the resumed state makes the first update after registration call
			/// OnAnimated once.
			/// </summary>
			protected override void Start() {
				base.Start();
				// If in game, this will call OnUpdate and stop suspended
				if (Suspended) {
					Resume();
				}
			}

			protected override void OnUpdate(float delta) {

				// If something will happen in OnUpdate, this will resume
				// SetAnimatedField can not detect this situation as this OnUpdate is after SetAnimatedField action
				// Resume in component will resume in next update circle
				// OnAnimated will happen in the first update after SetAnimatedField change call
				if (!Suspended) {
					// Suspending before the call makes OnAnimated run once for each resume instead
					// of on every frame.
					Suspend();
				}
				owner.OnAfterAnimationUpdate();
			}
		}

		#endregion
		
	}
}
