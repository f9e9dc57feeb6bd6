/*
 * Drives the activity manager of a shared test game frame by frame and checks, through a static
 * log written by lifecycle callbacks, the order in which activities start and stop, fragments
 * appear and disappear, stored fragments move from one activity to the next, and the back button
 * is handled. The tests share the game and the log, so they belong to the Game collection, which
 * runs without parallelism, and each one clears the log before the steps it checks.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Xunit;

[Collection("Game")]
public class ActivitiesTests
{
	private static readonly List<string> log = new List<string>();

	private class TestFragment : Fragment
	{
		public TestFragment(int layer) : base(layer) { }
		protected override void OnAppeared() => log.Add("appeared " + FragmentLayer);
		protected override void OnDisappeared() => log.Add("disappeared " + FragmentLayer);
	}

	private class FirstActivity : Activity
	{
		public readonly TestFragment Fragment = new TestFragment(1);
		protected override void OnStarted(Activity previous) { log.Add("first started"); AddFragment(Fragment); }
		protected override IEnumerator<object> OnWillBecomeStopped(Activity next)
		{
			log.Add("first stopping");
			yield return null;
		}
		protected override void OnStop(Activity next) => log.Add("first stopped");
	}

	private class SecondActivity : Activity
	{
		protected override void OnPreStarting(Activity previous) => log.Add("second prestarting");
		protected override void OnStarted(Activity previous) => log.Add("second started");
	}

	[Fact]
	public void ShowsActivitiesAndTheirFragmentsInOrder()
	{
		TestGame.Ensure();
		log.Clear();
		// The first activity becomes current at once; its fragment is still showing and is
		// uncovered only after a frame.
		var first = ActivityManager.Instance.ShowActivity<FirstActivity>();
		Assert.Equal(TransitionalVisibilityWidgetState.IsShowing, first.Fragment.VisibilityState);
		TestGame.Frame();
		Assert.True(first.Fragment.IsFrontmostUncovered(false));

		var upper = new TestFragment(5);
		// Layer 5 sits above layer 1, so the new fragment becomes the front one and covers the
		// first.
		first.AddFragmentImmediately(upper);
		Assert.Same(upper, first.GetFrontFragment());
		Assert.False(first.Fragment.IsFrontmostUncovered(false));
		upper.RemoveFromActivity();
		Assert.True(first.Fragment.IsFrontmostUncovered(true));
		TestGame.Frame();
		// One frame after removal the upper fragment has finished hiding.
		Assert.Equal(TransitionalVisibilityWidgetState.Hidden, upper.VisibilityState);

		var second = ActivityManager.Instance.ShowActivity<SecondActivity>();
		Assert.Same(second, ActivityManager.Instance.GetActivity());
		TestGame.Frame();
		TestGame.Frame();
		// The second activity prestarts and starts before the first runs its one-step stopping
		// coroutine; the first's fragment disappears last.
		Assert.Equal(new[] {
			"first started", "appeared 1", "appeared 5", "disappeared 5",
			"second prestarting", "second started", "first stopping", "first stopped", "disappeared 1",
		}, log);
		// Once the first activity has stopped, its fragment no longer has a context.
		Assert.Null(first.Fragment.Context);
	}

	[Fact]
	public void AnActivityStopsOnlyOnceNoLockPreventsIt()
	{
		TestGame.Ensure();
		ActivityManager.Instance.ShowActivity<FirstActivity>();
		Cyvinix.Core1.Common.Utils.LockHelper.ILock preventLock = null;
		ActivityManager.Instance.PreventActivityStopLock.Lock(ref preventLock);
		log.Clear();
		// While the prevent-stop lock is held, two frames pass without the first activity
		// stopping; after the lock is freed it stops on the next frame.
		ActivityManager.Instance.ShowActivity<SecondActivity>();
		TestGame.Frame();
		TestGame.Frame();
		Assert.DoesNotContain("first stopped", log);
		preventLock.Free();
		TestGame.Frame();
		Assert.Contains("first stopped", log);
	}

	private class StoredFragment : Fragment, ActivityManager.IStorableFragment
	{
		public StoredFragment() : base(3) { }
		/// <summary>
		/// The explicit interface callbacks log when the fragment is stored and when it is
		/// restored.
		/// </summary>
		void ActivityManager.IStorableFragment.OnStored(Activity fromActivity) => log.Add("stored from " + fromActivity.GetType().Name);
		void ActivityManager.IStorableFragment.OnRestored(ActivityManager.RestoreType state) => log.Add("restored " + state);
	}

	private class LevelActivity : Activity
	{
		public readonly StoredFragment Kept = new StoredFragment();
		protected override void OnPreStarting(Activity previous) => AddFragmentImmediately(Kept);
		/// <summary>
		/// The level stores its fragment while stopping, so the next activity can take it over.
		/// </summary>
		protected override void OnStopping(Activity next) => ActivityManager.Instance.StoreFragmentForTransition(Kept);
	}

	private class LoadingActivity : Activity
	{
		/// <summary>
		/// With priority 10 for both entering and exiting, Loading presents both switches: entering
		/// over Level and exiting to Second.
		/// </summary>
		protected override int GetEnteringPriority() => 10;
		protected override int GetExitingPriority() => 10;
		protected override IEnumerator<object> OnPresentEntering(Activity previous)
		{
			log.Add("entering over " + previous.GetType().Name);
			yield return null;
		}
		protected override void OnPreStarting(Activity previous)
		{
			log.Add("loading prestarting");
			// Restores the fragments stored from LevelActivity and adds them with ShowOnly.
			ActivityManager.Instance.RestoreAndAddAllFragments<LevelActivity>(ActivityManager.RestoreType.ShowOnly);
		}
		protected override void OnStopping(Activity next) => ActivityManager.Instance.StoreAllFragments();
		protected override void OnPresentExited(Activity next, out System.Action startHiding)
		{
			log.Add("exited to " + next.GetType().Name);
			// The hiding step is logged only when the manager calls startHiding.
			startHiding = () => log.Add("hiding");
		}
	}

	[Fact]
	public void PrioritiesChooseWhoPresentsTheSwitchAndStoredFragmentsCarryOver()
	{
		TestGame.Ensure();
		var level = ActivityManager.Instance.ShowActivity<LevelActivity>();
		TestGame.Frame();
		log.Clear();
		var loading = ActivityManager.Instance.ShowActivity<LoadingActivity>();
		// The switch waits for the transition: Level stays current until the next frame.
		Assert.Same(level, ActivityManager.Instance.GetActivity());
		Assert.True(ActivityManager.Instance.HasTransition());
		TestGame.Frame();
		Assert.Same(loading, ActivityManager.Instance.GetActivity());
		// The stored fragment now belongs to the loading activity.
		Assert.Same(loading, level.Kept.Context);

		ActivityManager.Instance.ShowActivity<SecondActivity>();
		TestGame.Frame();
		// Second restores nothing, so after Loading stores its fragments the kept fragment has no
		// context.
		Assert.Null(level.Kept.Context);
		Assert.Equal(new[] {
			"entering over LevelActivity", "stored from LevelActivity", "loading prestarting", "restored ShowOnly",
			"stored from LoadingActivity", "second prestarting", "second started", "exited to SecondActivity", "hiding",
		}, log);
	}

	[Fact]
	public void TheBackButtonEscapesTheFrontIndependentFragmentUnlessSuppressedAndPassesTheScreensOwn()
	{
		TestGame.Ensure();
		var activity = ActivityManager.Instance.ShowActivity<SecondActivity>();
		var screen = new TestFragment(0);
		var tool = new TestFragment(2);
		// The popup is closed at once when escaped.
		var popup = new TestFragment(1) { EscapeType = Fragment.EscapeTypeEnum.Immediately };
		activity.AddFragmentImmediately(screen);
		activity.AddFragmentImmediately(popup, behaviour: Fragment.BehaviourType.Independent);
		activity.AddFragmentImmediately(tool, behaviour: Fragment.BehaviourType.Tool);
		Cyvinix.Core1.Common.Utils.LockHelper.ILock suppress = null;
		// With the suppress lock held, the press is handled but the popup stays attached.
		popup.BackButtonSuppressLock.Lock(ref suppress);
		var eventArgs = new BackButtonEventArgs();
		ActivityManager.Instance.OnBackButtonPressed(eventArgs);
		Assert.True(eventArgs.Handled);
		Assert.True(popup.IsAttached);

		suppress.Free();
		ActivityManager.Instance.OnBackButtonPressed(new BackButtonEventArgs());
		// Once the lock is freed, the press removes the Independent popup and leaves the Tool
		// fragment attached.
		Assert.False(popup.IsAttached);
		Assert.True(tool.IsAttached);

		// The screen's own fragment, added without a behaviour, is passed by.
		eventArgs = new BackButtonEventArgs();
		ActivityManager.Instance.OnBackButtonPressed(eventArgs);
		// Nothing is left to escape, so the press stays unhandled.
		Assert.False(eventArgs.Handled);
		Assert.True(screen.IsAttached);
	}
}
