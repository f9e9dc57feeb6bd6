/*
 * Click component that toggles notification enablement on the manager singleton and does nothing
 * before the manager is activated.
 */
using Cyvinix.Core1.Common.Components;
using Lime;

namespace CyvaNex.Common.Notifications
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Notifications/")]
	[TangerineTooltip("Переключает состояние включенности нотификаций.\n\nSwitch enable state of the Notifications.")]
	public class SwitchNotificationsEnabilityOnClickComponent : BaseOnClickComponent<SwitchNotificationsEnabilityOnClickComponent>
	{
		protected override void OnClick()
		{
			NotificationManager.Instance?.SwitchNotificationsEnability();
		}
	}
}
