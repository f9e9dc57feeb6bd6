using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// A screen of the game: holds its fragments, ordered by layer and then by the order they were
	/// added; the last one is the front one.
	/// </summary>
	public abstract class Activity
	{
		public enum AddMode
		{
			Normal,
		}

		private readonly List<Fragment> fragments = new List<Fragment>();

		public readonly SubscriptionHelper FragmentsChanged;

		/// <summary>
		/// While it is locked the activity counts as being in a transition.
		/// </summary>
		public readonly LockHelper GlobalTransitionLock;

		/// <summary>
		/// The frame that holds the fragments' nodes while the activity is shown.
		/// </summary>
		internal Frame Container { get; set; }

		protected Activity()
		{
			FragmentsChanged = new BasicSubscriptionHelper("FragmentsChanged@Activity", 64);
			GlobalTransitionLock = new LockHelper(null, null);
		}

		public IReadOnlyList<Fragment> Fragments => fragments;

		public virtual ActivitySnapshot MakeSnapshot(Action<Activity> presenter)
		{
			return new ActivitySnapshot(GetType(), null, presenter);
		}

		protected virtual void OnPreStarting(Activity previousActivity) { }

		protected virtual void OnStarted(Activity previousActivity) { }

		protected virtual void OnStop(Activity nextActivity) { }

		/// <summary>
		/// Called when another activity is asked for, before it pre-starts.
		/// </summary>
		protected virtual void OnStopping(Activity nextActivity) { }

		protected virtual void OnFragmentsChanged() { }

		/// <summary>
		/// A frame whose assets are loaded before the activity pre-starts, and kept while it runs.
		/// </summary>
		protected virtual Frame GetPreloadFrame() => null;

		/// <summary>
		/// Of the entering and the exiting activity, the one with the higher priority presents the
		/// switch: the entering one through OnPresentEntering (ties go to it), the exiting one
		/// through OnPresentExited.
		/// </summary>
		protected virtual int GetEnteringPriority() => 0;

		protected virtual int GetExitingPriority() => 0;

		/// <summary>
		/// Runs over the previous activity before this one pre-starts.
		/// </summary>
		protected virtual IEnumerator<object> OnPresentEntering(Activity previousActivity)
		{
			yield break;
		}

		/// <summary>
		/// Called once the next activity started; startHiding, if set, is called once this
		/// activity is stopped.
		/// </summary>
		protected virtual void OnPresentExited(Activity nextActivity, out Action startHiding)
		{
			startHiding = null;
		}

		/// <summary>
		/// The activity is stopped once this routine ends.
		/// </summary>
		protected virtual IEnumerator<object> OnWillBecomeStopped(Activity nextActivity)
		{
			yield break;
		}

		protected virtual void OnBackButtonPressed(BackButtonEventArgs eventArgs) { }

		internal Frame PreloadFrame { get; set; }

		internal void PreStart(Activity previousActivity) => OnPreStarting(previousActivity);

		internal void Stopping(Activity nextActivity) => OnStopping(nextActivity);

		internal Frame PreloadFrameInner() => GetPreloadFrame();

		internal int EnteringPriority => GetEnteringPriority();

		internal int ExitingPriority => GetExitingPriority();

		internal IEnumerator<object> PresentEntering(Activity previousActivity) => OnPresentEntering(previousActivity);

		internal void PresentExited(Activity nextActivity, out Action startHiding) => OnPresentExited(nextActivity, out startHiding);

		internal void Started(Activity previousActivity) => OnStarted(previousActivity);

		internal IEnumerator<object> WillBecomeStopped(Activity nextActivity) => OnWillBecomeStopped(nextActivity);

		internal void Stop(Activity nextActivity)
		{
			OnStop(nextActivity);
			foreach (var fragment in fragments.ToArray())
			{
				RemoveFragmentImmediately(fragment);
			}
		}

		/// <summary>
		/// Adds the fragment and starts its appearance. Without a behaviour it is Dependent, a part
		/// of the screen that the back button passes by; a fragment the back button is to close is
		/// added as Independent.
		/// </summary>
		public void AddFragment(
			Fragment fragment,
			AddMode mode = AddMode.Normal,
			Fragment.BehaviourType behaviour = Fragment.BehaviourType.Dependent,
			object source = null,
			Node contextToCloseFragmentsWith = null)
		{
			Insert(fragment, behaviour, source, contextToCloseFragmentsWith);
			fragment.BeginShow();
			NotifyFragmentsChanged();
		}

		/// <summary>
		/// Like AddFragment, but the fragment is shown at once, without its appearance.
		/// </summary>
		public void AddFragmentImmediately(
			Fragment fragment,
			AddMode mode = AddMode.Normal,
			Fragment.BehaviourType behaviour = Fragment.BehaviourType.Dependent,
			object source = null,
			Node contextToCloseFragmentsWith = null)
		{
			Insert(fragment, behaviour, source, contextToCloseFragmentsWith);
			fragment.BeginShow();
			fragment.FinishShow();
			NotifyFragmentsChanged();
		}

		private void Insert(Fragment fragment, Fragment.BehaviourType behaviour, object source, Node contextToCloseFragmentsWith)
		{
			// A fragment handed over from another activity, or added again, leaves its place first.
			fragment.Context?.RemoveFragmentImmediately(fragment);
			fragment.Attach(this, behaviour, source, contextToCloseFragmentsWith);
			// Stable by layer: a fragment goes after every fragment of its layer or lower.
			int index = fragments.FindLastIndex(f => f.Layer <= fragment.Layer) + 1;
			fragments.Insert(index, fragment);
			// The container holds only this activity's fragments; its first node is drawn on top.
			Container?.Nodes.Insert(fragments.Count - 1 - index, fragment);
		}

		public void RemoveFragment(Fragment fragment)
		{
			if (fragment.Context != this)
			{
				return;
			}

			fragment.BeginHide();
			NotifyFragmentsChanged();
		}

		internal void RemoveFragmentImmediately(Fragment fragment)
		{
			if (!fragments.Remove(fragment))
			{
				return;
			}

			fragment.Detach();
			NotifyFragmentsChanged();
		}

		/// <summary>
		/// The front-most fragment that passes the filters, or null.
		/// </summary>
		public Fragment GetFrontFragment(
			Func<Fragment, bool> predicate = null,
			Fragment.BehaviourType? behaviour = null,
			Func<Fragment, bool> checkForIsActive = null)
		{
			for (int i = fragments.Count - 1; i >= 0; i--)
			{
				var fragment = fragments[i];
				if ((behaviour == null || fragment.Behaviour == behaviour) &&
				    (checkForIsActive == null || checkForIsActive(fragment)) &&
				    (predicate == null || predicate(fragment)))
				{
					return fragment;
				}
			}

			return null;
		}

		internal IEnumerable<Fragment> EnumerateFragmentsInFrontOf(Fragment fragment)
		{
			int index = fragments.IndexOf(fragment);
			return index < 0 ? Enumerable.Empty<Fragment>() : fragments.Skip(index + 1);
		}

		internal void Update()
		{
			foreach (var fragment in fragments.ToArray())
			{
				fragment.UpdateVisibility();
			}
		}

		internal void BackButtonPressed(BackButtonEventArgs eventArgs)
		{
			for (int i = fragments.Count - 1; i >= 0 && !eventArgs.Handled; i--)
			{
				fragments[i].BackButtonPressed(eventArgs);
			}

			if (!eventArgs.Handled)
			{
				OnBackButtonPressed(eventArgs);
			}
		}

		private void NotifyFragmentsChanged()
		{
			foreach (var fragment in fragments.ToArray())
			{
				fragment.FragmentsChangedInner();
			}

			OnFragmentsChanged();
			FragmentsChanged.Notify();
		}
	}
}
