
/*
 * Customization slot with a settable selection flag and a skin, plus a selection-handler delegate.
 */
namespace Robot.Layer3.Common.World.Items.Customization
{
	public delegate void SlotSelectionHandler(ItemCustomizationSlot sender);

	public interface ICustomizationSlot
	{
		bool IsSelected { get; set; }

		ItemSkin Skin { get; }
	}
}
