/*
 * Sets up the shop fragment at construction with the layer that ShopManager.Instance supplies.
 */
using System;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace CyvaNex.Common.ShopSystem
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Premium Shop/")]
	public sealed class ShopFragment : Fragment
	{
		[Obsolete("Yuzu Only")]
		public ShopFragment()
		{
			Setup(ShopManager.Instance.GetShopFragmentLayer());
		}
	}
}
