/*
 * Availability condition that turns true once the configured period has passed since the update
 * window was last watched, or when no watch date is stored. It is re-checked on UpdateManager's
 * Changed notifications, which also fire when the shared storage changes.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.UpdateManager {
	[TangerineMenuPath("Update System/")]
	[TangerineTooltip("Нужен для определения времени после последнего просмотренного обновления.\n\nUsed to determine the time since the last viewed update.")]
	public class ConditionTimePassedSinceLastWatchedUpdate : AvailabilityConditionBase {
		/// <summary>
		/// Defaults to one day, 24 * 60 * 60 = 86400 seconds, and can be overridden through the
		/// serialized WatchUpdatePeriodSec.
		/// </summary>
		private double watchUpdatePeriodSec = 24 * 60 * 60;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null) {
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder => {
					UpdateManager.Instance?.Changed.Subscribe(ref holder.Subscription, onChanged: onChanged);
				},
				(out TimeSpan? time, out int? increment) => {
					increment = null;
					time = null;

					// Without an activated manager the result is false, unlike a missing date,
					// which counts as true.
					if (UpdateManager.Instance == null) return false;
					// Strictly later: with a watch date of 10:00 and the default period, this
					// turns true only after 10:00 the next day.
					return
						UpdateManager.Instance.LastWatchedUpdateDate is { } lwd
							? lwd.AddSeconds(watchUpdatePeriodSec) < TimeManager.Instance.Now
							: true;
				},
				holder => holder.Subscription?.Unsubscribe()
				).Start();
		}

		[YuzuMember]
		public double WatchUpdatePeriodSec {
			get => watchUpdatePeriodSec;
			[Obsolete("Yuzu Only")]
			set => watchUpdatePeriodSec = value;
		}
	}
}
