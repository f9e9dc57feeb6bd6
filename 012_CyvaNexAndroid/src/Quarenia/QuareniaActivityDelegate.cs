/*
 * Exposes the Android activity lifecycle events through the IActivityDelegate interface. Every
 * subscription and unsubscription is forwarded to the ActivityDelegate.Instance singleton. No
 * handlers are stored in this class, so all instances share the same subscriber lists.
 */
using Android.App;
using Android.OS;
using System;
using Quarenia.Native.Android;
using Android.Content.Res;
using Lime;

namespace CyvaNex.Android.Quarenia
{
	public class QuareniaActivityDelegate : IActivityDelegate
	{
		public event Action<Activity, Bundle> Created
		{
			add
			{
				ActivityDelegate.Instance.Created += value;
			}

			remove
			{
				ActivityDelegate.Instance.Created -= value;
			}
		}

		public event Action<Activity> Started
		{
			add
			{
				ActivityDelegate.Instance.Started += value;
			}

			remove
			{
				ActivityDelegate.Instance.Started -= value;
			}
		}

		public event Action<Activity> Resumed
		{
			add
			{
				ActivityDelegate.Instance.Resumed += value;
			}

			remove
			{
				ActivityDelegate.Instance.Resumed -= value;
			}
		}

		public event Action<Activity> Paused
		{
			add
			{
				ActivityDelegate.Instance.Paused += value;
			}

			remove
			{
				ActivityDelegate.Instance.Paused -= value;
			}
		}

		public event Action<Activity> Stopped
		{
			add
			{
				ActivityDelegate.Instance.Stopped += value;
			}

			remove
			{
				ActivityDelegate.Instance.Stopped -= value;
			}
		}

		public event Action<Activity> Destroying
		{
			add
			{
				ActivityDelegate.Instance.Destroying += value;
			}

			remove
			{
				ActivityDelegate.Instance.Destroying -= value;
			}
		}

		public event Action<Configuration> ConfigurationChanged
		{
			add
			{
				ActivityDelegate.Instance.ConfigurationChanged += value;
			}

			remove
			{
				ActivityDelegate.Instance.ConfigurationChanged -= value;
			}
		}

		public event IActivityDelegate.ActivityResultDelegate ActivityResult
		{
			add
			{
				// The interface delegate type differs from the native event's type, so the
				// handler's Invoke method is wrapped in a new delegate. Removal still matches
				// because delegates built from the same target and method compare equal. A null
				// handler fails here, whereas the plain events above ignore it.
				ActivityDelegate.Instance.ActivityResult += value.Invoke;
			}

			remove
			{
				ActivityDelegate.Instance.ActivityResult -= value.Invoke;
			}
		}

		public event IActivityDelegate.RequestPermissionsResultHandler RequestPermissionsResult
		{
			add
			{
				// This uses the same wrapping as ActivityResult, so unsubscribing with the handler
				// instance that was used to subscribe removes it.
				ActivityDelegate.Instance.RequestPermissionsResult += value.Invoke;
			}

			remove
			{
				ActivityDelegate.Instance.RequestPermissionsResult -= value.Invoke;
			}
		}
	}
}
