using System;
using System.Reflection;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	public class ActivitySnapshot
	{
		private readonly Type activityType;
		private readonly object extra;
		private readonly Action<Activity> presenter;

		public ActivitySnapshot(Type activityType, object extra, Action<Activity> presenter)
		{
			this.activityType = activityType;
			this.extra = extra;
			this.presenter = presenter;
		}

		public void Restore()
		{
			Activity activity = (Activity)Activator.CreateInstance(activityType);

			// Only generic activity types get the saved extra written to their public Extras
			// field; others are presented without it.
			if (activityType.IsGenericType)
			{
				FieldInfo field = activityType.GetField("Extras");

				field.SetValue(activity, extra);
			}

			presenter(activity);
		}
	}
}
