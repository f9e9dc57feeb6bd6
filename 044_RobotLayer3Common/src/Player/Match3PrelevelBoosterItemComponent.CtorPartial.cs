using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.Player;

public partial class Match3PrelevelBoosterItemComponent
{
	/// <summary>
	/// Clicks are followed on whichever toggle button the reference currently resolves to.
	/// </summary>
	private void CtorPartial()
	{
		fillStateHelper = new FillStateHelper(FillState);
		toggleButtonReferenceHelper.Resetup(ToggleButtonMounted, ToggleButtonUnmounted);
	}
}
