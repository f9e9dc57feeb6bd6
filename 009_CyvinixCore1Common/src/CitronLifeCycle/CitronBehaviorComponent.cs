/*
 * Defines a behavior component whose update is registered through CitronLifeCycle, a set of small
 * wrappers that call a supplied delegate at a fixed update stage, and a provider that finishes a
 * consumer's construction at once. CitronBehaviorComponent registers its own Update with
 * CitronLifeCycle.OnStart when it starts. It keeps the action that call returns and invokes it on
 * Stop. Each library wrapper stores a callback in its constructor and forwards OnUpdate or
 * OnAnimated to it. The UpdateStage attribute on each wrapper chooses when in the frame the
 * callback runs.
 */
using System;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.CitronLifeCycle
{
	public abstract class CitronBehaviorComponent : BehaviorComponent
	{
		/// <summary>
		/// Holds the action returned by CitronLifeCycle.OnStart. It is null before Start and again
		/// after Stop.
		/// </summary>
		private Action OnStopAction;

		protected override void Start()
		{
			base.Start();
			// Registers Update for the owner together with a phase that CitronLifeCycle computes
			// from this component; the returned action undoes the registration in Stop.
			OnStopAction = CitronLifeCycle.OnStart(Owner, Update, CitronLifeCycle.CalcNodeManagerPhaseUpdateFor(this));
		}

		protected override void Stop(Node owner)
		{
			base.Stop(owner);
			// The null-conditional call covers a Stop with no prior Start. Clearing the field
			// afterwards means a repeated Stop does not run the action twice.
			OnStopAction?.Invoke();
			OnStopAction = null;
		}

		/// <summary>
		/// Sealed, so subclasses customise through OnUpdate. Every update runs OnUpdate first and
		/// only then the base behavior update.
		/// </summary>
		protected sealed override void Update(float delta)
		{
			UpdatePartial(delta);
		}

		protected virtual void OnUpdate(float delta)
		{
		}

		private void UpdatePartial(float delta)
		{
			OnUpdate(delta);
			base.Update(delta);
		}
	}

	public static class CitronBehaviorComponentLibrary
	{
		[NodeComponentDontSerialize]
		public class Animated<C> : CitronComponent<Animated<C>>
		{
			private readonly Action onAnimated;

			public Animated(Action onAnimated)
			{
				this.onAnimated = onAnimated;
			}

			protected override void OnAnimated()
			{
				base.OnAnimated();
				// The constructor does not check onAnimated, so it must be non-null or this call
				// throws.
				onAnimated();
			}
		}

		/// <summary>
		/// This wrapper and the seven below differ only in their UpdateStage attribute. Each passes
		/// the received delta to the delegate given at construction.
		/// </summary>
		[NodeComponentDontSerialize]
		[UpdateStage(typeof(PreEarlyUpdateStage))]
		public class PreEarlyUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PreEarlyUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(EarlyUpdateStage))]
		public class EarlyUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public EarlyUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(PostEarlyUpdateStage))]
		public class PostEarlyUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PostEarlyUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		/// <summary>
		/// This stage type and the other two prefixed with CitronLifeCycle are nested in
		/// CitronLifeCycle; the rest come from the imported libraries.
		/// </summary>
		[NodeComponentDontSerialize]
		[UpdateStage(typeof(CitronLifeCycle.PreAfterAnimationStage))]
		public class PreAfterAnimationUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PreAfterAnimationUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(CitronLifeCycle.PostAfterAnimationStage))]
		public class PostAfterAnimationUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PostAfterAnimationUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(PreLateUpdateStage))]
		public class PreLateUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PreLateUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(LateUpdateStage))]
		public class LateUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public LateUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(PostLateUpdateStage))]
		public class PostLateUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PostLateUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}

		[NodeComponentDontSerialize]
		[UpdateStage(typeof(CitronLifeCycle.PostPostLateUpdateStage))]
		public class PostPostLateUpdate<C> : CitronBehaviorComponent
		{
			private readonly Action<float> onUpdate;

			public PostPostLateUpdate(Action<float> onUpdate)
			{
				this.onUpdate = onUpdate;
			}

			protected override void OnUpdate(float delta)
			{
				onUpdate(delta);
			}
		}
	}

	public partial class OnceCitronLifeCycleProvider : ICitronLifeCycleProvider
	{
		/// <summary>
		/// Fixed node that GetOwner returns and IsInGame checks.
		/// </summary>
		private readonly Node node;

		public OnceCitronLifeCycleProvider(Node node)
		{
			this.node = node;
		}

		/// <summary>
		/// Reports that this provider gives no OnAnimated support, so consumers cannot rely on
		/// animation callbacks from it.
		/// </summary>
		bool ICitronLifeCycleProvider.isOnAnimatedSupported()
		{
			return false;
		}

		void ICitronLifeCycleProvider.RegConsumer(ICitronLifeCycleConsumer consumer)
		{
			// Calls OnBuilt once and synchronously during registration. The consumer is not
			// stored, so no later lifecycle calls reach it.
			consumer.OnBuilt();
		}

		public Node GetOwner()
		{
			return node;
		}

		public bool IsInGame()
		{
			return IsInGamePattern.IsInGame(node);
		}

		bool ICitronLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue)
		{
			// An explicit interface member cannot be called through this, so this call binds to a
			// SetAnimatedField reachable on the provider type, not to itself.
			return this.SetAnimatedField(ref field, newValue);
		}
	}
}
