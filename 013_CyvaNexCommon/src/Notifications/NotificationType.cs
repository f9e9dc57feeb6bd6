/*
 * Serializable notification data: tag, title, message, priorities, availability conditions and day
 * or skip limits. Two derived kinds tie a notification to the periods of a date-dependent index
 * generator. PeriodicNotificationType expands into separate copies, one for each upcoming period.
 * PeriodicNotificationType2 stays a single instance and moves one inverted time condition to the
 * start of the current period.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core2.Common.Conditions;
using Cyvinix.Core2.Common.Indexes;
using Lime;
using System;
using System.Collections.Generic;
using Yuzu;

namespace CyvaNex.Common.Notifications
{
	[TangerineTooltip("Данные о нотификации.\n\nData of the notification.")]
	public class NotificationType
	{
		public NotificationType()
		{
		}

		/// <summary>
		/// Stores a clone of the conditions so the new instance does not share the caller's
		/// condition object.
		/// </summary>
		public NotificationType(string tag, string message, int priority, int subPriority, AvailabilityConditions conditions)
		{
			Tag = tag;
			Message = message;
			Priority = priority;
			SubPriority = subPriority;
			AvailabilityConditions = Cloner.Clone(conditions);
		}

		[YuzuMember]
		public int SkipAfterSeconds { get; set; } = -1;

		private string tag;
		[YuzuMember]
		[TangerineTooltip("Тэг нотификации. Используется для работы с нативной системой нотификаций.\n\nTag of the notification. Used to work with native notification system.")]
		public string Tag
		{
			get => tag;
			[Obsolete("Yuzu Only")] set => tag = value;
		}

		private string tittle;
		[YuzuMember]
		[TangerineTooltip("Заголовок сообщения, показываемого внутри нотификации на устройстве.\n\nThe tittle of message shown inside the notification on the device.")]
		public string Tittle
		{
			get => tittle;
			[Obsolete("Yuzu Only")] set => tittle = value;
		}

		private string message;
		[YuzuMember]
		[TangerineTooltip("Сообщение, показываемое внутри нотификации на устройстве.\n\nThe message shown inside the notification on the device.")]
		public string Message
		{
			get => message;
			[Obsolete("Yuzu Only")] set => message = value;
		}

		private int priority;
		[YuzuMember]
		[TangerineTooltip("Основной приоритет нотификации для сравнения с другими.\n\nMain priority of the notification for comparsion with others.")]
		public int Priority
		{
			get => priority;
			[Obsolete("Yuzu Only")] set => priority = value;
		}

		private int subPriority;
		[YuzuMember]
		[TangerineTooltip("Дополнительный приоритет нотификации для сравнения с другими.\n\nAdditional priority of the notification for comparsion with others.")]
		public int SubPriority
		{
			get => subPriority;
			[Obsolete("Yuzu Only")] set => subPriority = value;
		}

		private AvailabilityConditions availabilityConditions;
		[YuzuMember]
		[TangerineTooltip("Условия использования нотификации, хотя бы одно условие обязательно должно с возвращаемым временем.\n\nConditions for using the notification, at least one condition must necessarily with a returned time.")]
		public AvailabilityConditions AvailabilityConditions
		{
			get => availabilityConditions;
			[Obsolete("Yuzu Only")] set => availabilityConditions = value;
		}

		[YuzuMember]
		public bool OneDayCheck { get; set; }
	}

	public class PeriodicNotificationType : NotificationType
	{
		/// <summary>
		/// Steps forward from now by SecondsToCheck and emits one copy for each new period index
		/// until PeriodsAmount copies have been produced; daily periods at indexes 10, 11 and 12
		/// give tags Tag10, Tag11 and Tag12. The clock is read when enumeration starts.
		/// </summary>
		public IEnumerable<NotificationType> GetNotifications()
		{
			long time = TimeManager.Instance.Now.ToUnixTimeSeconds();
			int passedPeriods = 0;
			long lastIndex = -1;
			while (passedPeriods < PeriodsAmount)
			{
				long index = PeriodGenerator.GetIndexFromTime(time);
				time += SecondsToCheck;
				// Steps that land in a period already seen are skipped, so periods longer than the
				// step yield only once.
				if (index != lastIndex)
				{
					lastIndex = index;
					var availabilityConditions = Cloner.Clone(AvailabilityConditions);
					long usageTime = PeriodGenerator.GetStartTimeForIndex(lastIndex) + SecondsOffset;
					// Assumes the conditions have at least one OR group, since the first group
					// gets the inverted condition for period start plus offset.
					availabilityConditions.OrConditions[0].List.Add(new ConditionInverse(new ConditionInUnixTime(PeriodGenerator.GetStartTimeForIndex(lastIndex) + SecondsOffset)));
					yield return new NotificationType(Tag + lastIndex.ToString(), Message, Priority, SubPriority, availabilityConditions);
					passedPeriods++;
				}
			}
		}

		private DateDependentIndexGenerator periodGenerator;
		[YuzuMember]
		public DateDependentIndexGenerator PeriodGenerator
		{
			get => periodGenerator;
			[Obsolete("Yuzu Only")] set => periodGenerator = value;
		}

		[YuzuMember]
		public int SecondsToCheck { get; set; } = 24 * 60 * 60;

		private int periodsAmount;
		[YuzuMember]
		public int PeriodsAmount
		{
			get => periodsAmount;
			[Obsolete("Yuzu Only")] set => periodsAmount = value;
		}

		[YuzuMember]
		public int SecondsOffset { get; set; }
	}

	public class PeriodicNotificationType2: NotificationType
	{
		private bool isInitialized;
		private ConditionInUnixTime timeCondition;
		/// <summary>
		/// The first call adds the inverted time condition to the default list; later calls move
		/// its date in place, so the condition is never added twice.
		/// </summary>
		public void UpdateTime()
		{
			var time = PeriodGenerator.GetStartTimeForIndex(PeriodGenerator.GetIndexFromTime(TimeManager.Instance.Now.ToUnixTimeSeconds()));
			if (timeCondition == null)
			{
				timeCondition = new ConditionInUnixTime(time + SecondsOffset);
				AvailabilityConditions.AddConditionToDefaultList(new ConditionInverse(timeCondition));
			}
			else
			{
				timeCondition.UpdateDate(time + SecondsOffset);
			}
		}

		private DateDependentIndexGenerator periodGenerator;
		[YuzuMember]
		public DateDependentIndexGenerator PeriodGenerator
		{
			get => periodGenerator;
			[Obsolete("Yuzu Only")] set => periodGenerator = value;
		}

		[YuzuMember]
		public int SecondsOffset { get; set; }
	}
}
