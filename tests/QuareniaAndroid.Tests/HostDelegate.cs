/*
 * Exposes the activity-result callback as a public field behind the interface event, so a test's
 * activity can invoke every subscribed handler. Nothing here raises the lifecycle events.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Quarenia.Native.Android;

/// <summary>The activity's delegate as the host hands it in; a test's activity invokes ActivityResult.</summary>
internal class HostDelegate : IActivityDelegate
{
	public IActivityDelegate.ActivityResultDelegate ActivityResult;
	public event Action<Activity, Bundle> Created;
	public event Action<Activity> Started;
	public event Action<Activity> Resumed;
	public event Action<Activity> Paused;
	public event Action<Activity> Stopped;
	public event Action<Activity> Destroying;
	public event Action<Configuration> ConfigurationChanged;
	public event IActivityDelegate.RequestPermissionsResultHandler RequestPermissionsResult;

	/// <summary>
	/// Routes subscriptions into the public field, because a field-like event could only be invoked
	/// inside this class.
	/// </summary>
	event IActivityDelegate.ActivityResultDelegate IActivityDelegate.ActivityResult
	{
		add => ActivityResult += value;
		remove => ActivityResult -= value;
	}
}
