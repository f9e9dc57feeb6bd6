/*
 * Click handler that deauthorizes every primary service through the manager, and does nothing if
 * the manager was never activated.
 */
using Cyvinix.Core1.Common.Components;
using Lime;
using Yuzu;


namespace CyvaNex.Common.Authorization
{
	[TangerineMenuPath("Authorization/")]
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(Button))]
	[TangerineTooltip("Нужен для того чтоб разлогиниться из социальной сети по нажатию на виджет.\n\nIt is needed in order to log out from the social network by clicking on the widget.")]
	public class DeauthorizationButtonComponent : BaseOnClickComponent<DeauthorizationButtonComponent>
	{
		protected override void OnClick()
		{
			AuthorizationManager.Instance?.Deauthorize();
		}
	}
}
