using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using Cyvinix.Core1.Common.Utils;
using Xunit;

public class BackgroundCachingHelperTests
{
	[Fact]
	public void AssetWatchedAgainAfterLowMemoryCleanupIsLoadedAgain()
	{
		var cache = new BackgroundCachingHelper<string, object>(null, key => new object(), null, action => action(), null, null, null, true, null);
		ISubscription first = null;
		cache.Subscribe(ref first, null, "scene", null);
		Assert.Equal(BackgroundCachingHelper.DataState.Loaded, WaitForLoad(cache));
		first.Unsubscribe();

		// Low memory keeps only a weak reference, and the data is collected before the asset is
		// shown again.
		cache.CleanupOnLowMemory();
		GC.Collect();
		GC.WaitForPendingFinalizers();

		ISubscription second = null;
		cache.Subscribe(ref second, null, "scene", null);
		Assert.Equal(BackgroundCachingHelper.DataState.Loaded, WaitForLoad(cache));
		second.Unsubscribe();
	}

	// Only the state leaves this method, so the test holds no reference to the loaded data.
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static BackgroundCachingHelper.DataState WaitForLoad(BackgroundCachingHelper<string, object> cache)
	{
		var watch = Stopwatch.StartNew();
		var state = cache.Get<object>("scene", false).State;
		while (state != BackgroundCachingHelper.DataState.Loaded && watch.ElapsedMilliseconds < 5000)
		{
			Thread.Sleep(10);
			state = cache.Get<object>("scene", false).State;
		}
		return state;
	}
}
