/*
 * Holds the settings of the notification system that the manager loads from a path: bucket width,
 * per-bucket cap, the notification list, the request fragment and the request index generator. It
 * is registered as a root node for the scene editor, and its setters are marked obsolete so that
 * only the serializer assigns them.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Indexes;
using Cyvinix.Core1.Common.Time;
using Lime;
using System;
using System.Collections.Generic;
using Yuzu;

namespace CyvaNex.Common.Notifications
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	[TangerineTooltip("Настройки системы нотификаций.\n\nSettings of the Notification system.")]
	public class NotificationManagerDescription : Frame
	{
		public NotificationManagerDescription()
		{
		}

		/// <summary>
		/// Width of the time buckets that the manager uses to group notifications by seconds
		/// remaining.
		/// </summary>
		private int notificationsPeriodInSeconds;
		[YuzuMember]
		[TangerineTooltip("Период в секундах, в котором берутся нотификации для отбора на показ.\n\nThe period in seconds in which notifications are taken for selection for the show.")]
		public int NotificationsPeriodInSeconds
		{
			get => notificationsPeriodInSeconds;
			[Obsolete("Yuzu Only")] set => notificationsPeriodInSeconds = value;
		}

		/// <summary>
		/// Cap per bucket; PeriodicNotificationType2 entries can still register past it until an
		/// ordinary entry ends the bucket.
		/// </summary>
		private int notificationsPerPeriod;
		[YuzuMember]
		[TangerineTooltip("Максимальное количество нотификаций в один период.\n\nMaximum number of notifications in one period.")]
		public int NotificationsPerPeriod
		{
			get => notificationsPerPeriod;
			[Obsolete("Yuzu Only")] set => notificationsPerPeriod = value;
		}

		/// <summary>
		/// A notification's position in this list is its identifier in the native service, so
		/// reordering changes identifiers.
		/// </summary>
		private List<NotificationType> notifications;
		[YuzuMember]
		[TangerineTooltip("Список всех нотификаций.\n\nList of all notifications.")]
		public List<NotificationType> Notifications
		{
			get => notifications;
			[Obsolete("Yuzu Only")] set => notifications = value;
		}

		[YuzuMember]
		public List<PeriodicNotificationType> PeriodicNotifications { get; set; } = new List<PeriodicNotificationType>();

		private NotificationType testNotification;
		[YuzuMember]
		[TangerineTooltip("Нотификация, используемая в читах.\n\nNotification used in cheats")]
		public NotificationType TestNotification
		{
			get => testNotification;
			[Obsolete("Yuzu Only")] set => testNotification = value;
		}

		/// <summary>
		/// Only scene files with the listed extensions can be picked; the request reward loads it
		/// as its presenter.
		/// </summary>
		private string notificationRequestFragmentPath;
		[YuzuMember]
		[TangerineFileProperty(new[] { "tan", "scene" })]
		[TangerineTooltip("Фрагмент, показываемый с вопросом о включении нотификаций.\n\nFragment shown with a request about the inclusion of notifications.")]
		public string NotificationRequestFragmentPath
		{
			get => notificationRequestFragmentPath;
			[Obsolete("Yuzu Only")] set => notificationRequestFragmentPath = value;
		}

		/// <summary>
		/// The request is offered again each time this generator's index differs from the stored
		/// one.
		/// </summary>
		private IIndexGenerator requestIndexGenerator;
		[YuzuMember]
		[TangerineTooltip("Индекс, отвечающий за показ окна с реквестом о включении нотификаций.\n\nThe index responsible for displaying a window with a request to enable notifications.")]
		public IIndexGenerator RequestIndexGenerator
		{
			get => requestIndexGenerator;
			[Obsolete("Yuzu Only")] set => requestIndexGenerator = value;
		}
	}
}
