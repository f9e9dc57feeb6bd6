/*
 * Keeps one shared number per string id, built from any number of contributed values, and tells
 * listeners when it changes. A caller opens a transition under an id and sets its Value and
 * Behavior, and each real change recomputes the group's Sum and calls every subscriber of that id.
 * TransitionalNumberToAnimationComponent subscribes to the id in its TransitionId and adds
 * ApplianceRatio times that Sum to the number it inherits. Activate must run before any component
 * subscribes, because the component calls Subscribe through Instance without a null check. An id's
 * group is created on first use and dropped once it has no transitions and no subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.TransitionalView
{
	public class TransitionalNumberManager
	{
		public enum TransitionValueBehaviour
		{
			/// <summary>
			///     суммировать значения
			/// </summary>
			Summarize = 0,
			/// <summary>
			///     перемножить значения
			/// </summary>
			Multiply = 1
		}

		public interface ITransition : IDisposable
		{
			TransitionValueBehaviour Behavior { set; }
			float Value { set; }
		}

		public interface ISubscription : IDisposable
		{
			float Value { get; }
		}
		/// <summary>
		/// Stays null until Activate has been called.
		/// </summary>
		public static TransitionalNumberManager Instance { get; private set; }

		public readonly Widget AcceptableTopmostParent;

		/// <summary>
		/// Keyed by id; EnsureTransitionsGroup adds entries and the group's Remove methods delete
		/// them.
		/// </summary>
		private readonly Dictionary<string, TransitionsGroup> transitionsById = new Dictionary<string, TransitionsGroup>();

		private TransitionalNumberManager(Widget acceptableTopmostParent)
		{
			AcceptableTopmostParent = acceptableTopmostParent;
		}

		private void Initialize()
		{
		}

		/// <summary>
		/// The new transition starts at Value 0 with Summarize, the enum's default, and adding it
		/// does not recompute Sum, so subscribers hear nothing until Value or Behavior actually
		/// changes.
		/// </summary>
		public ITransition BeginTransition(string id, [CanBeNull] object owner = null)
		{
			TransitionsGroup group = EnsureTransitionsGroup(id);
			Transition transition = new Transition(group, owner);
			group.Transitions.Add(transition);
			return transition;
		}

		/// <summary>
		/// The callback runs at once, so the subscriber can read the current Sum straight away,
		/// including a Sum left by earlier transitions.
		/// </summary>
		public ISubscription Subscribe(string id, Action onChanged)
		{
			TransitionsGroup group = EnsureTransitionsGroup(id);
			Subscription subscription = new Subscription(group, onChanged);
			group.Subscriptions.Add(subscription);
			onChanged?.Invoke();
			return subscription;
		}

		private TransitionsGroup EnsureTransitionsGroup(string id)
		{
			// TryGetValue leaves result null when the id is absent, and that triggers creation.
			transitionsById.TryGetValue(id, out var result);
			if (result == null)
			{
				result = new TransitionsGroup(id, this);
				transitionsById[id] = result;
			}
			return result;
		}

		public static void Activate(Widget acceptableTopmostParent)
		{
			// A second call throws, so there is a single manager per process.
			if (Instance != null)
			{
				throw new InvalidOperationException("TransitionalNumberManager already activated");
			}
			Instance = new TransitionalNumberManager(acceptableTopmostParent);
			Instance.Initialize();
		}
		private class Transition : ITransition, IDisposable
		{
			private readonly TransitionsGroup transitionsGroup;

			private TransitionValueBehaviour backingBehavior;

			public readonly object Owner;

			private float backingValue;

			public float Value
			{
				get => backingValue;
				set
				{
					// The float comparison is exact, so setting the same value again neither
					// recomputes nor notifies.
					if (backingValue != value)
					{
						backingValue = value;
						transitionsGroup.ValueChanged();
					}
				}
			}

			public TransitionValueBehaviour Behavior
			{
				get => backingBehavior;
				set
				{
					if (backingBehavior != value)
					{
						backingBehavior = value;
						transitionsGroup.ValueChanged();
					}
				}
			}

			public Transition(TransitionsGroup transitionsGroup, object owner)
			{
				this.transitionsGroup = transitionsGroup;
				Owner = owner;
			}

			public void Dispose()
			{
				transitionsGroup.Remove(this);
			}
		}

		private class Subscription : ISubscription, IDisposable
		{
			private readonly TransitionsGroup transitionsGroup;

			private readonly Action changed;

			/// <summary>
			/// Reads the Sum cached by the last ValueChanged call, so it does no recalculation
			/// itself.
			/// </summary>
			public float Value => transitionsGroup.Sum;

			public Subscription(TransitionsGroup transitionsGroup, Action changed)
			{
				this.transitionsGroup = transitionsGroup;
				this.changed = changed;
			}

			public void Notify()
			{
				changed?.Invoke();
			}

			public void Dispose()
			{
				transitionsGroup.Remove(this);
			}
		}

		private class TransitionsGroup
		{
			private readonly string id;

			private readonly TransitionalNumberManager manager;

			public float Sum;

			public readonly HashSet<Transition> Transitions = new HashSet<Transition>();

			public readonly HashSet<Subscription> Subscriptions = new HashSet<Subscription>();

			public TransitionsGroup(string id, TransitionalNumberManager manager)
			{
				this.id = id;
				this.manager = manager;
			}

			/// <summary>
			/// Sum is the total of the Summarize values times the average of the Multiply values:
			/// for Summarize 2 and 3 with Multiply 0.5 and 1.5, this gives 5 × 1.0 = 5. With no
			/// Multiply transitions it is the plain total, and with no Summarize transitions it is
			/// 0 whatever the multipliers are.
			/// </summary>
			public void ValueChanged()
			{
				float sum = 0f;
				float multipliesSum = 0f;
				int multipliesCount = 0;
				foreach (Transition transition in Transitions)
				{
					TransitionValueBehaviour behavior = transition.Behavior;
					if (behavior == TransitionValueBehaviour.Summarize)
					{
						sum += transition.Value;
					} else if (behavior == TransitionValueBehaviour.Multiply)
					{
						multipliesSum += transition.Value;
						multipliesCount++;
					}
				}
				Sum = sum;
				if (multipliesCount > 0)
				{
					Sum *= multipliesSum / multipliesCount;
				}
				// The callbacks are invoked from a copy, because a callback that disposes its
				// subscription would otherwise change the HashSet during the foreach and make it
				// throw.
				Subscription[] array = Subscriptions.ToArray();
				foreach (var s in array)
				{
					s.Notify();
				}
			}

			public void Remove(Transition transition)
			{
				if (Transitions.Remove(transition))
				{
					if (Transitions.Count == 0 && Subscriptions.Count == 0)
					{
						manager.transitionsById.Remove(id);
					}
					// Recomputes after the removal so that the remaining subscribers see the Sum
					// without this transition.
					ValueChanged();
				}
			}

			public void Remove(Subscription subscription)
			{
				// Removing a subscription does not change Sum, so nothing is recomputed here.
				if (Subscriptions.Remove(subscription) && Transitions.Count == 0 && Subscriptions.Count == 0)
				{
					manager.transitionsById.Remove(id);
				}
			}
		}
	}
	/// <summary>
	/// Example: a base number of 10 with ApplianceRatio 0.5 and a group Sum of 4 gives a used
	/// number of 12.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineTooltip("Запускает маркер от значения TransitionalNumber'а.\n\nRuns marker from TransitionalNumber value.")]
	[TangerineMenuPath("TransitionalNumbers/")]
	public class TransitionalNumberToAnimationComponent : NumberToAnimationComponent, IPropertyLocker
	{
		private readonly FillStateHelper transitionalFillStateHelper;

		private TransitionalNumberManager.ISubscription transitionalNumberManagerSubscription;

		private string subscribedTransitionId;

		private float applianceRatio;

		private string transitionId;

		public TransitionalNumberToAnimationComponent()
		{
			transitionalFillStateHelper = new FillStateHelper(false, true, false, OnFillState, null, OnCleanState);
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			// A change to an animated field such as TransitionId or ApplianceRatio re-runs
			// OnFillState, so the subscription follows the current id.
			transitionalFillStateHelper.ModelChanged();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (base.Owner?.IsInGame() == true)
			{
				transitionalFillStateHelper.Start();
			} else
			{
				transitionalFillStateHelper.Stop();
			}
		}

		protected override double CalculateUsedNumber()
		{
			// With no subscription, for example when TransitionId is null, the term adds 0.
			return base.CalculateUsedNumber() + (double)(ApplianceRatio * (transitionalNumberManagerSubscription?.Value ?? 0f));
		}

		private void OnCleanState()
		{
			transitionalNumberManagerSubscription?.Dispose();
			transitionalNumberManagerSubscription = null;
			subscribedTransitionId = null;
		}

		private void OnFillState(bool animated)
		{
			// Resubscribes only when the id differs from the one subscribed to, and a null id
			// leaves the component unsubscribed.
			if (TransitionId != subscribedTransitionId)
			{
				OnCleanState();
				if (TransitionId != null)
				{
					subscribedTransitionId = TransitionId;
					transitionalNumberManagerSubscription = TransitionalNumberManager.Instance.Subscribe(TransitionId, FillStateHelper.ModelChangedForSubscription);
				}
			}
			// Runs even when the id is unchanged, so the used number is recomputed after a ratio
			// change.
			FillStateHelper.ModelChanged();
		}

		[YuzuMember]
		[TangerineTooltip("На сколько применять TransitionalNumber.\n\nHow much to apply TransitionalNumber.")]
		public float ApplianceRatio
		{
			get => applianceRatio;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref applianceRatio, value);
		}

		[YuzuMember]
		[TangerineTooltip("Id of TransitionalNumber.")]
		public string TransitionId
		{
			get => transitionId;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref transitionId, value);
		}
		/// <summary>
		/// Locks Number and Id only for external edits, and internal edits are always allowed.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
			{
				return false;
			}
			if (propertyName != null && (propertyName == "Number" || propertyName == "Id"))
			{
				return true;
			}
			return false;
		}
	}
}
