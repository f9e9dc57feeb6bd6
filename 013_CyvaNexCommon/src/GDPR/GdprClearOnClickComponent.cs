/*
 * A clickable component that withdraws GDPR consent through GdprManager.Clear, resetting stored
 * acceptance and age. Without an activated manager the click does nothing.
 */
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Components;

namespace CyvaNex.Common.GDPR
{
	[TangerineRegisterComponent, 
	 TangerineAllowedParentTypes(typeof(Widget)), 
	 TangerineMenuPath("GDPR/"), 
	 TangerineTooltip("Нужен для того чтоб отменить подтверждение Gdpr.\n\nNeeded in order to cancel Gdpr confirmation.")]
	public class GdprClearOnClickComponent : BaseOnClickComponent<GdprClearOnClickComponent>
	{
		protected override void OnClick()
		{
			GdprManager.Instance?.Clear();
		}
	}
}
