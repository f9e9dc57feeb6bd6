using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.LogicPresets {
	public partial class ResourceMultiplierMatch3EventItemComponent {
		/// <summary>
		/// The view follows only SetMultiplier, so no subscription is needed.
		/// </summary>
		private void CtorPartial() {
			fillStateHelper = new FillStateHelper(OnFillState);
		}
	}
}
