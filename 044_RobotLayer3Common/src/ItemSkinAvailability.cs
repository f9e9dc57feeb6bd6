/*
 * Purchase state of an item skin: unavailable, already owned, or buyable.
 */
namespace Robot.Layer3.Common
{
	public enum ItemSkinAvailability
	{
		Unavailable,
		AlreadyOwned,
		AvailableForPurchase,
	}

}
