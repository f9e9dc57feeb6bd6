/*
 * Loads a Node scene through AssetsManager and hands the result to onDone, either at once or after
 * an asynchronous load. While it waits, it holds a transition tied to contextNode, or the
 * activity's global transition lock when there is no node. Two paths race to finish the load. One
 * is the cache subscription reporting the asset as Loaded. The other is a per-frame task that
 * forces a synchronous Get once asyncLoadTime has passed. Done performs the cleanup and calls the
 * callback only once.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using System;
using System.Collections.Generic;
using AssetsManager = Cyvinix.Core1.Common.Assets.AssetsManager;
using Fragment = Cyvinix.Core2.Common.ActivitiesSystem.Fragment;

namespace Cyvinix.Core2.Common.Extensions
{
	public static class WidgetExtensions
	{
		private static readonly HashSet<ValueHolderClass<ISubscription>> SubscriptionsHolder = new HashSet<ValueHolderClass<ISubscription>>();

		/// <summary>
		/// Passes a null context node, so the wait holds the global transition lock.
		/// </summary>
		public static void LoadInGameAssetAsync<T>(
			this string path,
			Action<T> onDone,
			bool preloadAssets = true,
			bool forceSynchronous = false,
			Func<T> factory = null,
			double loadTime = 0.2) where T : Node => LoadInGameAssetAsync(null, path, onDone, preloadAssets, forceSynchronous, factory, loadTime);

		public static void LoadInGameAssetAsync<T>(
			this Node contextNode,
			string path,
			Action<T> onDone,
			bool preloadAssets = true,
			bool forceSynchronous = false,
			Func<T> factory = null,
			double asyncLoadTime = 0.2)
			where T : Node
		{
			AssetsManager.LoadingDescriptor loadingDescriptor = new AssetsManager.LoadingDescriptor(
				path,
				AssetsManager.CachePolicy.Mutable,
				AssetsManager.PreloadAssetsType.None | (preloadAssets ? AssetsManager.PreloadAssetsType.Always : AssetsManager.PreloadAssetsType.None),
				factory
			);
			// A scene the bundle lacks is not cached: it loads at once as the blank placeholder of the
			// asked type (the cache loads every scene as a plain node).
			if (!AssetBundle.Current.FileExists(path))
			{
				onDone(Node.Load<T>(path, factory?.Invoke()));
				return;
			}
			// Returns through a direct Get, with no subscription, task or lock.
			if (forceSynchronous)
			{
				onDone(AssetsManager.Instance.Get<T>(loadingDescriptor, true).Value);
				return;
			}
			DateTimeOffset startTime = TimeManager.Instance.SystemNow;
			ValueHolderClass<ISubscription> subscriptionHolder = new ValueHolderClass<ISubscription>();
			// The static set keeps each pending holder referenced until Done removes it.
			SubscriptionsHolder.Add(subscriptionHolder);
			bool done = false;
			Fragment.Transition transition = null;
			LockHelper.ILock transitionLock = null;
			if (contextNode != null)
				transition = ActivityManager.Instance.BeginTransition(new ActivityManager.DelegatableTransitionSource(contextNode, () => !done));
			else
				ActivityManager.Instance.GetActivity().GlobalTransitionLock.Lock(ref transitionLock);
			TaskList tasks = Game.Root.Tasks;
			Task timeoutTask = tasks.Add(Task);
			AssetsManager.Instance.Subscribe(ref subscriptionHolder.Value, loadingDescriptor, descriptor =>
			{
				// Only the Loaded state completes the load, and the timeout task is removed so it
				// cannot fire later.
				AssetHolder<T> assetHolder = AssetsManager.Instance.Get<T>(loadingDescriptor, false);
				if (assetHolder.State == BackgroundCachingHelper.DataState.Loaded)
				{
					tasks.Remove(timeoutTask);
					Done(assetHolder);
				}
			});
			IEnumerator<object> Task()
			{
				while (true)
				{
					// Yielding first delays the elapsed check to the next frame, so even an
					// asyncLoadTime of 0 waits one tick.
					yield return null;

					double elapsed = (TimeManager.Instance.SystemNow - startTime).TotalSeconds;
					// With the default of 0.2, a check at 0.25 s forces a synchronous Get.
					if (elapsed > asyncLoadTime)
					{
						Done(AssetsManager.Instance.Get<T>(loadingDescriptor, true));
						yield break;
					}
				}
			}

			void Done(AssetHolder<T> assetHolder)
			{
				// Whichever completion path arrives second returns here.
				if (done)
					return;
				double elapsed = (TimeManager.Instance.SystemNow - startTime).TotalSeconds;
				if (elapsed > 0.4/* В норме загрузка не должна занимать больше 400 мс */)
					Log.Instance.Warning($"Long time load async asset ({Math.Ceiling(elapsed * 1000)} ms) '{path}'");
				done = true;
				subscriptionHolder.Value.Unsubscribe();
				subscriptionHolder.Value = null;
				SubscriptionsHolder.Remove(subscriptionHolder);
				// The lock is freed before onDone runs.
				transitionLock?.Free();
				onDone(assetHolder.Value);
				transitionLock = null;
				transition = null;
			}
		}
	}
}
