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

			// Only activity types with a public Extras field (declared or inherited) get the
			// saved extra written to it; others are presented without it.
			FieldInfo field = activityType.GetField("Extras");
			if (field != null)
			{
				field.SetValue(activity, extra);
			}

			presenter(activity);
		}
	}
}
