using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.CitronLifeCycle
{
	/// <summary>
	/// Lifecycle source; consumers register through RegConsumer and get the callbacks in
	/// ICitronLifeCycleConsumer.
	/// </summary>
	public interface ICitronLifeCycleProvider
	{
		bool isOnAnimatedSupported();
		void RegConsumer(ICitronLifeCycleConsumer consumer);
		Node GetOwner();
		bool IsInGame();
		bool SetAnimatedField<T>(ref T field, in T newValue);
	}

	public interface ICitronLifeCycleConsumer
	{
		void OnRegistered(ICitronLifeCycleProvider provider);
		void OnBuilt();
		void OnInGameChanged();
		void OnOwnerChanged();
		void OnAnimated();
	}

	/// <summary>
	/// The update phases of the Citron behaviours: the engine's stages plus three of its own
	/// around the animation and after the late update.
	/// </summary>
	public static class CitronLifeCycle
	{
		public class PreAfterAnimationStage { }

		public class PostAfterAnimationStage { }

		public class PostPostLateUpdateStage { }

		/// <summary>
		/// The engine's default animation engine, as the base of the extended ones.
		/// </summary>
		public class DefaultAnimationEngine : Lime.DefaultAnimationEngine { }

		/// <summary>
		/// The stage named by the component's UpdateStage attribute, else the early update.
		/// </summary>
		public static Type CalcNodeManagerPhaseUpdateFor(BehaviorComponent component)
		{
			return component.GetType().GetCustomAttribute<UpdateStageAttribute>(true)?.StageType ?? typeof(EarlyUpdateStage);
		}

		/// <summary>
		/// Makes sure the owner's node manager runs the phase; the manager then calls the
		/// behaviour's Update at that phase each frame. The returned action is called on stop.
		/// </summary>
		public static Action OnStart(Node owner, Action<float> update, Type phase)
		{
			lock (startedByPhase)
			{
				startedByPhase[phase] = startedByPhase.GetValueOrDefault(phase) + 1;
			}
			var stages = owner?.Manager?.Stages;
			if (stages != null && !stages.Contains(phase))
			{
				if (phase == typeof(PreAfterAnimationStage))
				{
					stages.Insert(stages.IndexOf(typeof(AfterAnimationStage)), phase);
				}
				else if (phase == typeof(PostAfterAnimationStage))
				{
					stages.Insert(stages.IndexOf(typeof(AfterAnimationStage)) + 1, phase);
				}
				else if (phase == typeof(PostPostLateUpdateStage))
				{
					stages.Insert(stages.IndexOf(typeof(PostLateUpdateStage)) + 1, phase);
				}
			}
			return () =>
			{
				lock (startedByPhase)
				{
					startedByPhase[phase]--;
				}
			};
		}

		private static readonly Dictionary<Type, int> startedByPhase = new Dictionary<Type, int>();

		/// <summary>
		/// While active, the number of started behaviours of each phase is logged every frame.
		/// </summary>
		public static bool IsLoggingActive { get; private set; }

		public static void ActivateLogging(ref Action frameEvent)
		{
			frameEvent -= LogStartedBehaviours;
			frameEvent += LogStartedBehaviours;
			IsLoggingActive = true;
		}

		public static void DeactivateLogging(ref Action frameEvent)
		{
			frameEvent -= LogStartedBehaviours;
			IsLoggingActive = false;
		}

		public static IEnumerable<(string Caption, string Value)> GetDebugInfo()
		{
			lock (startedByPhase)
			{
				return startedByPhase.Select(pair => ("Citron " + pair.Key.Name, pair.Value.ToString())).ToList();
			}
		}

		private static void LogStartedBehaviours()
		{
			Log.Instance.Debug(string.Join(", ", GetDebugInfo().Select(info => info.Caption + ": " + info.Value)));
		}
	}

	/// <summary>
	/// The component with the staged On* hooks, under its Citron name.
	/// </summary>
	public class CitronComponent<C> : CyvinixComponent<C> where C : CitronComponent<C>
	{
	}

	/// <summary>
	/// The frame with lifecycle support, under its Citron name.
	/// </summary>
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/")]
	public class CitronBaseFrame : CyvinixBaseFrame
	{
		public CitronBaseFrame() { }

		public CitronBaseFrame(Vector2 position) : base(position) { }
	}

	/// <summary>
	/// Passes the callbacks of a Cyvinix provider on to a Citron consumer.
	/// </summary>
	internal class CitronConsumerAdapter : ICyvinixLifeCycleConsumer
	{
		private readonly ICitronLifeCycleConsumer consumer;
		private readonly ICitronLifeCycleProvider provider;

		public CitronConsumerAdapter(ICitronLifeCycleConsumer consumer, ICitronLifeCycleProvider provider)
		{
			this.consumer = consumer;
			this.provider = provider;
		}

		public void OnRegistered(ICyvinixLifeCycleProvider _) => consumer.OnRegistered(provider);
		public void OnBuilt() => consumer.OnBuilt();
		public void OnInGameChanged() => consumer.OnInGameChanged();
		public void OnOwnerChanged() => consumer.OnOwnerChanged();
		public void OnAnimated() => consumer.OnAnimated();
	}

	public partial class OnceCitronLifeCycleProvider
	{
		public bool SetAnimatedField<T>(ref T field, in T newValue) => ReferenceExtensions.TrySetField(ref field, in newValue);
	}
}
