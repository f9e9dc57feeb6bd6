/*
 * Generic activity that carries a typed Extras payload, which its snapshots capture together with
 * its runtime type.
 */
using System;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	public abstract class Activity<E> : Activity
	{
		public E Extras;

		public override ActivitySnapshot MakeSnapshot(Action<Activity> presenter)
		{
			return new ActivitySnapshot(this.GetType(), Extras, presenter);
		}
	}
}
