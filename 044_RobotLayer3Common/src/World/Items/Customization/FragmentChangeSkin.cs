/*
 * A customization fragment for changing an item's skin. It offers only skins the player already
 * owns or can buy, and its cancel widget is shown.
 */
using Lime;
using Robot.Layer3.Common.Player;

namespace Robot.Layer3.Common.World.Items.Customization
{
	public class FragmentChangeSkin : FragmentItemCustomization
	{
		public FragmentChangeSkin(int fragmentLayer) : base(fragmentLayer)
		{
			// Clones each serializable component of the frame onto this fragment.
			foreach (var component in CustomizationFrame.Components)
			{
				if (NodeComponent.IsSerializable(component.GetType()))
				{
					Components.Add(Cloner.Clone(component));
				}
			}
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			CustomizationFrame.CanCancel = true;
		}

		protected override void OnFillState(CustomizationData data)
		{
			CustomizationFrame.ClearSlots();
			foreach (var skin in data.ItemSkins)
			{
				// A skin with any other availability gets no slot, so the list may be shorter than
				// data.ItemSkins.
				switch (PlayerInventory.Instance.GetSkinAvailability(data.ItemId, skin.Id))
				{
					case ItemSkinAvailability.AlreadyOwned:
						CustomizationFrame.AddSlot(skin, ItemCustomizationSlot.BubbleMode.Own);
						break;
					case ItemSkinAvailability.AvailableForPurchase:
						CustomizationFrame.AddSlot(skin, ItemCustomizationSlot.BubbleMode.Buy);
						break;
				}
			}
		}
	}
}
