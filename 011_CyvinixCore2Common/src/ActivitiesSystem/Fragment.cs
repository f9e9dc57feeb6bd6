using System;
using System.Linq;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// A part of an activity's screen. It appears after it is added, disappears after it is
	/// removed, and reports its visibility through VisibilityState and StateChanged.
	/// </summary>
	public class Fragment : CyvinixBaseFrame
	{
		public enum BehaviourType
		{
			Independent,
			Dependent,
			Tool,
		}

		/// <summary>
		/// A transition begun through ActivityManager.BeginTransition; it is finished once its
		/// source stops being active.
		/// </summary>
		public class Transition
		{
			internal readonly ActivityManager.ITransitionSource Source;
			private bool finished;

			internal Transition(ActivityManager.ITransitionSource source)
			{
				Source = source;
			}

			public bool IsFinished() => finished;

			internal void Finish()
			{
				finished = true;
				Source.OnFinished(this);
			}
		}

		private TransitionalVisibilityWidgetState visibilityState = TransitionalVisibilityWidgetState.Hidden;
		private Node contextToCloseWith;

		public readonly SubscriptionHelper StateChanged =
			new BasicSubscriptionHelper("StateChanged@Fragment", 64);

		/// <summary>
		/// While it is locked the fragment takes the touches, so none reaches what lies behind it.
		/// </summary>
		public readonly LockHelper ThroughTouchesSuppressLock;

		public int FragmentLayer { get; private set; }

		public Activity Context { get; private set; }

		public BehaviourType Behaviour { get; private set; }

		/// <summary>
		/// What the fragment was added for, as handed to Activity.AddFragment.
		/// </summary>
		public object Source { get; private set; }

		public TransitionalVisibilityWidgetState VisibilityState => visibilityState;

		/// <summary>
		/// True while the fragment is appearing or shown, false once it starts to disappear.
		/// </summary>
		public bool IsActive =>
			visibilityState == TransitionalVisibilityWidgetState.IsShowing ||
			visibilityState == TransitionalVisibilityWidgetState.ToBeShown;

		public Fragment(int fragmentLayer) : this()
		{
			Setup(fragmentLayer);
		}

		[Obsolete("For Yuzu only")]
		public Fragment()
		{
			ThroughTouchesSuppressLock = new LockHelper(() => HitTestTarget = true, () => HitTestTarget = false);
		}

		protected virtual void Setup(int fragmentLayer)
		{
			FragmentLayer = fragmentLayer;
		}

		public static Fragment FindClosestFragmentFor(Node node)
		{
			for (var current = node; current != null; current = current.Parent)
			{
				if (current is Fragment fragment)
				{
					return fragment;
				}
			}

			return null;
		}

		public void RemoveFromActivity() => Context?.RemoveFragment(this);

		public bool IsFrontmostUncovered(bool checkForIsActive) =>
			IsFrontmost(checkForIsActive, _ => true);

		public bool IsFrontmostIndependent(bool checkForIsActive) =>
			Behaviour == BehaviourType.Independent &&
			IsFrontmost(checkForIsActive, f => f.Behaviour == BehaviourType.Independent);

		/// <summary>
		/// Dependent fragments in front of this one do not cover it.
		/// </summary>
		public bool IsUncoveredDependent(bool checkForIsActive) =>
			IsFrontmost(checkForIsActive, f => f.Behaviour != BehaviourType.Dependent);

		public bool IsFrontmostExceptTool(bool checkForIsActive) =>
			Behaviour != BehaviourType.Tool &&
			IsFrontmost(checkForIsActive, f => f.Behaviour != BehaviourType.Tool);

		/// <summary>
		/// With checkForIsActive, fragments that started to disappear do not cover this one.
		/// </summary>
		private bool IsFrontmost(bool checkForIsActive, Func<Fragment, bool> covers)
		{
			if (Context == null || !IsActive)
			{
				return false;
			}

			return !Context.EnumerateFragmentsInFrontOf(this)
				.Any(f => covers(f) && (!checkForIsActive || f.IsActive));
		}

		protected virtual void OnAppeared() { }

		protected virtual void OnWillDisappear() { }

		protected virtual void OnDisappeared() { }

		protected virtual void OnFragmentsChanged() { }

		protected virtual void OnBackButtonPressed(BackButtonEventArgs eventArgs) { }

		internal void Attach(Activity activity, BehaviourType behaviour, object source, Node contextToCloseFragmentsWith)
		{
			Context = activity;
			Behaviour = behaviour;
			Source = source;
			contextToCloseWith = contextToCloseFragmentsWith;
		}

		internal void Detach()
		{
			Unlink();
			Context = null;
			contextToCloseWith = null;
			SetState(TransitionalVisibilityWidgetState.Hidden);
			OnDisappeared();
		}

		internal void BeginShow() => SetState(TransitionalVisibilityWidgetState.IsShowing);

		internal void FinishShow()
		{
			SetState(TransitionalVisibilityWidgetState.ToBeShown);
			OnAppeared();
		}

		internal void BeginHide()
		{
			if (!IsActive)
			{
				return;
			}

			SetState(TransitionalVisibilityWidgetState.IsHiding);
			OnWillDisappear();
		}

		/// <summary>
		/// Called once a frame: an appearing fragment becomes shown, a disappearing one leaves the
		/// activity, and a fragment whose closing context left the game starts to disappear.
		/// </summary>
		internal void UpdateVisibility()
		{
			switch (visibilityState)
			{
				case TransitionalVisibilityWidgetState.IsShowing:
					FinishShow();
					break;
				case TransitionalVisibilityWidgetState.IsHiding:
					Context.RemoveFragmentImmediately(this);
					return;
			}

			if (contextToCloseWith != null && !IsUnderRoot(contextToCloseWith))
			{
				RemoveFromActivity();
			}
		}

		private static bool IsUnderRoot(Node node)
		{
			var current = node;
			while (current.Parent != null)
			{
				current = current.Parent;
			}

			return current is GameSystem.GameRoot;
		}

		internal void FragmentsChangedInner() => OnFragmentsChanged();

		internal void BackButtonPressed(BackButtonEventArgs eventArgs) => OnBackButtonPressed(eventArgs);

		private void SetState(TransitionalVisibilityWidgetState state)
		{
			if (visibilityState == state)
			{
				return;
			}

			visibilityState = state;
			StateChanged.Notify();
		}
	}
}
