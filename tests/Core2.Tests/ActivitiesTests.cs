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
		var first = ActivityManager.Instance.ShowActivity<FirstActivity>();
		Assert.Equal(TransitionalVisibilityWidgetState.IsShowing, first.Fragment.VisibilityState);
		TestGame.Frame();
		Assert.True(first.Fragment.IsFrontmostUncovered(false));

		var upper = new TestFragment(5);
		first.AddFragmentImmediately(upper);
		Assert.Same(upper, first.GetFrontFragment());
		Assert.False(first.Fragment.IsFrontmostUncovered(false));
		upper.RemoveFromActivity();
		Assert.True(first.Fragment.IsFrontmostUncovered(true));
		TestGame.Frame();
		Assert.Equal(TransitionalVisibilityWidgetState.Hidden, upper.VisibilityState);

		var second = ActivityManager.Instance.ShowActivity<SecondActivity>();
		Assert.Same(second, ActivityManager.Instance.GetActivity());
		TestGame.Frame();
		TestGame.Frame();
		Assert.Equal(new[] {
			"first started", "appeared 1", "appeared 5", "disappeared 5",
			"second prestarting", "second started", "first stopping", "first stopped", "disappeared 1",
		}, log);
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
		ActivityManager.Instance.ShowActivity<SecondActivity>();
		TestGame.Frame();
		TestGame.Frame();
		Assert.DoesNotContain("first stopped", log);
		preventLock.Free();
		TestGame.Frame();
		Assert.Contains("first stopped", log);
	}
}
