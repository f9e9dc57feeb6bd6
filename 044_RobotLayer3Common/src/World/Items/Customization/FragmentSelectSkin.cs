/*
 * A customization fragment for picking among all skins for free: each skin gets a Free slot, the
 * cancel widget is hidden and escape closes it immediately.
 */
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.World.Items.Customization
{
	public class FragmentSelectSkin : FragmentItemCustomization
	{
		public FragmentSelectSkin(int fragmentLayer) : base(fragmentLayer)
		{
			EscapeType = EscapeTypeEnum.Immediately;
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			// Runs after base.OnAppeared, so the cancel widget stays hidden.
			CustomizationFrame.CanCancel = false;
		}

		protected override void OnFillState(CustomizationData data)
		{
			CustomizationFrame.ClearSlots();
			foreach (var skin in data.ItemSkins)
			{
				CustomizationFrame.AddSlot(skin, ItemCustomizationSlot.BubbleMode.Free);
			}
		}
	}
}
