using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Shows one activity at a time. A newly shown activity starts once the entering presentation
	/// of it (if it presents the switch) has ended; the previous one is stopped once its
	/// OnWillBecomeStopped routine ends and no PreventActivityStopLock is held.
	/// </summary>
	public class ActivityManager
	{
		/// <summary>
		/// A fragment that can be kept by the manager while activities switch, see
		/// StoreFragmentForTransition.
		/// </summary>
		public interface IStorableFragment
		{
			void OnStored(Activity fromActivity);

			void OnRestored(RestoreType state);
		}

		/// <summary>
		/// ShowOnly adds the stored fragments to the current activity while the manager keeps them
		/// (StoreAllFragments takes them back); the other types hand them over to the activity for
		/// good, telling each fragment how it is to leave (FadeIn, Discarding) or that it is no
		/// longer stored (StoreOnly).
		/// </summary>
		public enum RestoreType
		{
			ShowOnly,
			StoreOnly,
			FadeIn,
			Discarding,
		}

		public interface ITransitionSource
		{
			Node Context { get; }

			bool IsActive();

			void OnFinished(Fragment.Transition transition);
		}

		public class DelegatableTransitionSource : ITransitionSource
		{
			private readonly Func<bool> isActive;
			private readonly Action<DelegatableTransitionSource, Fragment.Transition> onFinished;

			public Node Context { get; }

			public DelegatableTransitionSource(
				Node context,
				Func<bool> isActive,
				Action<DelegatableTransitionSource, Fragment.Transition> onFinished = null)
			{
				Context = context;
				this.isActive = isActive;
				this.onFinished = onFinished;
			}

			bool ITransitionSource.IsActive() => isActive();

			void ITransitionSource.OnFinished(Fragment.Transition transition) => onFinished?.Invoke(this, transition);
		}

		public static ActivityManager Instance { get; private set; }

		private readonly Widget root;
		private readonly List<Fragment.Transition> transitions = new List<Fragment.Transition>();
		private readonly List<(Activity activity, IEnumerator<object> stopping)> stoppingActivities =
			new List<(Activity, IEnumerator<object>)>();
		private Activity activity;
		private readonly List<(Type from, Fragment fragment)> storedFragments = new List<(Type, Fragment)>();
		private readonly List<(Type from, Fragment fragment)> shownStoredFragments = new List<(Type, Fragment)>();
		private IEnumerator<object> entering;
		private Activity enteringActivity;
		private Action startHiding;

		public readonly LockHelper PreventActivityStopLock = new LockHelper(null, null);

		private ActivityManager(Widget root)
		{
			this.root = root;
		}

		public static void Activate(Game game, Widget root, GameWindow window)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("ActivityManager already activated");
			}

			Instance = new ActivityManager(root);
		}

		public Activity GetActivity() => activity;

		public T ShowActivity<T>() where T : Activity, new() => (T)ShowActivity(new T());

		/// <summary>
		/// Shows a new TActivity with the given Extras.
		/// </summary>
		public TActivity ShowActivity<TActivity, E>(E extras) where TActivity : Activity<E>, new() =>
			(TActivity)ShowActivity(new TActivity { Extras = extras });

		public Activity ShowActivity(Activity nextActivity)
		{
			var previousActivity = activity;
			if (previousActivity != null && nextActivity.EnteringPriority >= previousActivity.ExitingPriority)
			{
				entering = nextActivity.PresentEntering(previousActivity);
				enteringActivity = nextActivity;
				if (MoveNext(entering))
				{
					return nextActivity;
				}

				entering = null;
			}

			return Start(nextActivity);
		}

		private Activity Start(Activity nextActivity)
		{
			var previousActivity = activity;
			previousActivity?.Stopping(nextActivity);
			nextActivity.PreloadFrame = nextActivity.PreloadFrameInner();
			nextActivity.Container = new Frame();
			root.PushNode(nextActivity.Container);
			nextActivity.Container.ExpandToContainer();
			activity = nextActivity;
			if (previousActivity != null)
			{
				stoppingActivities.Add((previousActivity, previousActivity.WillBecomeStopped(nextActivity)));
			}

			nextActivity.PreStart(previousActivity);
			if (activity != nextActivity || entering != null)
			{
				// It asked for another activity while pre-starting, so it never starts.
				return nextActivity;
			}

			nextActivity.Started(previousActivity);
			if (previousActivity != null && previousActivity.ExitingPriority > nextActivity.EnteringPriority)
			{
				previousActivity.PresentExited(nextActivity, out startHiding);
			}

			return nextActivity;
		}

		/// <summary>
		/// Takes the fragment out of its activity and keeps it, under that activity's type, for
		/// RestoreAndAddAllFragments.
		/// </summary>
		public void StoreFragmentForTransition(Fragment fragment)
		{
			var fromActivity = fragment.Context;
			fragment.RemoveFromActivityImmediately();
			storedFragments.Add((fromActivity?.GetType(), fragment));
			(fragment as IStorableFragment)?.OnStored(fromActivity);
		}

		/// <summary>
		/// Takes back every fragment that RestoreAndAddAllFragments showed with ShowOnly.
		/// </summary>
		public void StoreAllFragments()
		{
			foreach (var (from, fragment) in shownStoredFragments.ToArray())
			{
				var fromActivity = fragment.Context;
				fragment.RemoveFromActivityImmediately();
				storedFragments.Add((from, fragment));
				(fragment as IStorableFragment)?.OnStored(fromActivity);
			}

			shownStoredFragments.Clear();
		}

		/// <summary>
		/// Adds the fragments stored from a TActivity to the current activity, see RestoreType.
		/// </summary>
		public void RestoreAndAddAllFragments<TActivity>(RestoreType restoreType) where TActivity : Activity
		{
			foreach (var entry in storedFragments.ToArray())
			{
				if (entry.from != typeof(TActivity))
				{
					continue;
				}

				storedFragments.Remove(entry);
				if (restoreType == RestoreType.ShowOnly)
				{
					shownStoredFragments.Add(entry);
				}

				activity.AddFragmentImmediately(entry.fragment);
				(entry.fragment as IStorableFragment)?.OnRestored(restoreType);
			}
		}

		public ActivitySnapshot MakeActivitySnapshot(Activity activity) =>
			activity.MakeSnapshot(restored => ShowActivity(restored));

		public Fragment.Transition BeginTransition(ITransitionSource source)
		{
			var transition = new Fragment.Transition(source);
			transitions.Add(transition);
			return transition;
		}

		public bool HasTransition() =>
			entering != null || transitions.Count > 0 || activity?.GlobalTransitionLock.IsLocked() == true;

		public void OnBackButtonPressed(BackButtonEventArgs eventArgs) => activity?.BackButtonPressed(eventArgs);

		/// <summary>
		/// Called by the game once a frame before the node tree is updated.
		/// </summary>
		public void OnFrameUpdating(float delta)
		{
			if (entering != null && !MoveNext(entering))
			{
				entering = null;
				Start(enteringActivity);
			}

			for (int i = transitions.Count - 1; i >= 0; i--)
			{
				var transition = transitions[i];
				if (!transition.Source.IsActive())
				{
					transitions.RemoveAt(i);
					transition.Finish();
				}
			}

			for (int i = 0; i < stoppingActivities.Count; i++)
			{
				var (stoppingActivity, stopping) = stoppingActivities[i];
				if (MoveNext(stopping) || PreventActivityStopLock.IsLocked())
				{
					continue;
				}

				stoppingActivities.RemoveAt(i--);
				stoppingActivity.Stop(activity);
				stoppingActivity.Container.Unlink();
				stoppingActivity.Container = null;
				stoppingActivity.PreloadFrame = null;
				var hiding = startHiding;
				startHiding = null;
				hiding?.Invoke();
			}

			activity?.Update();
		}

		/// <summary>
		/// Steps a routine that may yield nested routines; true while it is not over.
		/// </summary>
		private static bool MoveNext(IEnumerator<object> routine) => Fragment.StepRoutine(routine);
	}
}
