using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Lime;
using Yuzu;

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
		/// The behaviour set in the fragment's scene: Default keeps the one it was added with;
		/// CarefulHideRestore makes it a Tool, so it covers none of the fragments behind it and
		/// they keep their state while it is shown and after it is gone.
		/// </summary>
		public enum TanBehaviourType
		{
			Default,
			CarefulHideRestore,
		}

		/// <summary>
		/// How OnEscape leaves the activity: Normal plays the close animation, Immediately does not.
		/// </summary>
		public enum EscapeTypeEnum
		{
			Normal,
			Immediately,
		}

		/// <summary>
		/// AddToCollection keeps the fragment's own size; AlwaysFull stretches it over the activity.
		/// </summary>
		public enum PresentationMode
		{
			AddToCollection,
			AlwaysFull,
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
		private IEnumerator<object> animation;

		public readonly SubscriptionHelper StateChanged =
			new BasicSubscriptionHelper("StateChanged@Fragment", 64);

		/// <summary>
		/// While it is locked the fragment takes the touches, so none reaches what lies behind it.
		/// </summary>
		public readonly LockHelper ThroughTouchesSuppressLock;

		/// <summary>
		/// While it is locked the back button stops at this fragment and does nothing.
		/// </summary>
		public readonly LockHelper BackButtonSuppressLock = new LockHelper(null, null);

		[YuzuMember]
		public TanBehaviourType BehaviourByTan { get; set; }

		public EscapeTypeEnum EscapeType { get; set; }

		public PresentationMode Mode { get; set; }

		public int FragmentLayer { get; private set; }

		public Activity Context { get; private set; }

		public BehaviourType Behaviour { get; private set; }

		/// <summary>
		/// What the fragment was added for, as handed to Activity.AddFragment.
		/// </summary>
		public object Source { get; private set; }

		public TransitionalVisibilityWidgetState VisibilityState => visibilityState;

		public bool IsAttached => Context != null;

		/// <summary>
		/// True once the fragment started to disappear or is not shown at all.
		/// </summary>
		public bool IsClosed => !IsActive;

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
			isSetUp = true;
		}

		private bool isSetUp;

		/// <summary>
		/// The layer the fragment takes when it is next added to an activity.
		/// </summary>
		public void SetDefaultLayer(int fragmentLayer) => FragmentLayer = fragmentLayer;

		protected virtual int OnGetLayer() => FragmentLayer;

		internal int Layer => OnGetLayer();

		public bool IsBehaviour(BehaviourType behaviour) => Behaviour == behaviour;

		/// <summary>
		/// The context found on the fragment itself, then on its activity.
		/// </summary>
		protected C BaseFindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects) where C : class
		{
			if (this is C self && (predicate == null || predicate(self)))
			{
				return self;
			}

			return ContextSeeker.AnalyzeObject(Context, predicate, analyzedObjects, out C result) ? result : null;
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

		/// <summary>
		/// Leaves the activity at once, without the close animation.
		/// </summary>
		public void RemoveFromActivityImmediately() => Context?.RemoveFragmentImmediately(this);

		public bool IsFrontmostUncovered(bool checkForIsActive = false) =>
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

		protected virtual void OnWillAppear() { }

		protected virtual void OnAppeared() { }

		/// <summary>
		/// Called once the show animation has ended, after OnAppeared.
		/// </summary>
		protected virtual void OnDidAppear() { }

		protected virtual void OnWillDisappear() { }

		protected virtual void OnDisappeared() { }

		protected virtual void OnFragmentsChanged() { }

		/// <summary>
		/// The back button, or a call of the fragment itself, asks it to leave.
		/// </summary>
		protected virtual void OnEscape()
		{
			if (EscapeType == EscapeTypeEnum.Immediately)
			{
				RemoveFromActivityImmediately();
			}
			else
			{
				RemoveFromActivity();
			}
		}

		/// <summary>
		/// An active Independent fragment escapes on the back button; the others let it pass.
		/// </summary>
		protected virtual void OnBackButtonPressed(BackButtonEventArgs eventArgs)
		{
			if (Behaviour == BehaviourType.Independent && IsActive)
			{
				eventArgs.Handled = true;
				OnEscape();
			}
		}

		/// <summary>
		/// (close marker, show marker) of the fragment's animation.
		/// </summary>
		protected virtual (string, string) OnGetShowAnimationName() => ("Hide", "Show");

		/// <summary>
		/// Runs while the fragment appears; the holder lets the routine move the fragment to
		/// another state before it ends.
		/// </summary>
		protected virtual IEnumerator<object> OnStartShowAnimation(
			ValueHolderClass<Func<TransitionalVisibilityWidgetState, bool>> tryGotoStateActionHolder = null) =>
			PlayAnimation(OnGetShowAnimationName().Item2);

		protected virtual IEnumerator<object> OnStartCloseAnimation(
			ValueHolderClass<Func<TransitionalVisibilityWidgetState, bool>> tryGotoStateActionHolder = null) =>
			PlayAnimation(OnGetShowAnimationName().Item1);

		private IEnumerator<object> PlayAnimation(string markerId)
		{
			if (!TryRunAnimation(markerId) || !Animations.TryFind(null, out var played))
			{
				yield break;
			}

			while (played.IsRunning)
			{
				yield return null;
			}
		}

		internal void Attach(Activity activity, BehaviourType behaviour, object source, Node contextToCloseFragmentsWith)
		{
			// A fragment built from its scene had no constructor to set it up: it is set up, on its
			// default layer, when first added.
			if (!isSetUp)
			{
				Setup(FragmentLayer);
			}

			Context = activity;
			Behaviour = BehaviourByTan == TanBehaviourType.CarefulHideRestore ? BehaviourType.Tool : behaviour;
			Source = source;
			contextToCloseWith = contextToCloseFragmentsWith;
		}

		internal void Detach()
		{
			// Taken out while shown (its activity stopped, or removed at once), it disappears too.
			if (IsActive)
			{
				OnWillDisappear();
			}

			Unlink();
			Context = null;
			contextToCloseWith = null;
			animation = null;
			SetState(TransitionalVisibilityWidgetState.Hidden);
			OnDisappeared();
		}

		internal void BeginShow()
		{
			if (Mode == PresentationMode.AlwaysFull)
			{
				ExpandToContainer();
			}

			SetState(TransitionalVisibilityWidgetState.IsShowing);
			OnWillAppear();
			animation = OnStartShowAnimation(MakeTryGotoStateHolder());
		}

		internal void FinishShow()
		{
			animation = null;
			SetState(TransitionalVisibilityWidgetState.ToBeShown);
			OnAppeared();
			OnDidAppear();
		}

		internal void BeginHide()
		{
			if (!IsActive)
			{
				return;
			}

			SetState(TransitionalVisibilityWidgetState.IsHiding);
			OnWillDisappear();
			animation = OnStartCloseAnimation(MakeTryGotoStateHolder());
		}

		/// <summary>
		/// The routine may end the appearing (ToBeShown) or the disappearing (Hidden) early.
		/// </summary>
		private ValueHolderClass<Func<TransitionalVisibilityWidgetState, bool>> MakeTryGotoStateHolder()
		{
			var holder = new ValueHolderClass<Func<TransitionalVisibilityWidgetState, bool>>();
			holder.Value = state =>
			{
				if (state == TransitionalVisibilityWidgetState.ToBeShown && visibilityState == TransitionalVisibilityWidgetState.IsShowing)
				{
					FinishShow();
					return true;
				}

				if (state == TransitionalVisibilityWidgetState.Hidden && visibilityState == TransitionalVisibilityWidgetState.IsHiding)
				{
					RemoveFromActivityImmediately();
					return true;
				}

				return false;
			};
			return holder;
		}

		/// <summary>
		/// Called once a frame: an appearing fragment becomes shown, a disappearing one leaves the
		/// activity, each once its animation ended, and a fragment whose closing context left the
		/// game starts to disappear.
		/// </summary>
		internal void UpdateVisibility()
		{
			if (animation != null && StepRoutine(animation))
			{
				return;
			}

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

		/// <summary>
		/// Steps a routine that may yield nested routines; true while it is not over.
		/// </summary>
		internal static bool StepRoutine(IEnumerator<object> routine)
		{
			if (routine.Current is IEnumerator<object> nested && StepRoutine(nested))
			{
				return true;
			}

			return routine.MoveNext();
		}

		internal void FragmentsChangedInner() => OnFragmentsChanged();

		internal void BackButtonPressed(BackButtonEventArgs eventArgs)
		{
			if (BackButtonSuppressLock.IsLocked())
			{
				eventArgs.Handled = true;
				return;
			}

			OnBackButtonPressed(eventArgs);
		}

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
