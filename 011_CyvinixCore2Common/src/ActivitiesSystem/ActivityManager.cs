using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Shows one activity at a time. A newly shown activity starts at once; the previous one is
	/// stopped once its OnWillBecomeStopped routine ends and no PreventActivityStopLock is held.
	/// </summary>
	public class ActivityManager
	{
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

		public Activity ShowActivity(Activity nextActivity)
		{
			var previousActivity = activity;
			nextActivity.Container = new Frame();
			root.PushNode(nextActivity.Container);
			nextActivity.Container.ExpandToContainer();
			nextActivity.PreStart(previousActivity);
			activity = nextActivity;
			if (previousActivity != null)
			{
				stoppingActivities.Add((previousActivity, previousActivity.WillBecomeStopped(nextActivity)));
			}

			nextActivity.Started(previousActivity);
			return nextActivity;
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
			transitions.Count > 0 || activity?.GlobalTransitionLock.IsLocked() == true;

		public void OnBackButtonPressed(BackButtonEventArgs eventArgs) => activity?.BackButtonPressed(eventArgs);

		/// <summary>
		/// Called by the game once a frame before the node tree is updated.
		/// </summary>
		public void OnFrameUpdating(float delta)
		{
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
			}

			activity?.Update();
		}

		/// <summary>
		/// Steps a routine that may yield nested routines; true while it is not over.
		/// </summary>
		private static bool MoveNext(IEnumerator<object> routine)
		{
			if (routine.Current is IEnumerator<object> nested && MoveNext(nested))
			{
				return true;
			}

			return routine.MoveNext();
		}
	}
}
