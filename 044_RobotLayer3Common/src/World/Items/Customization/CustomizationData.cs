/*
 * Holds one item's skin choices: its id, the skin it started with, the skins on offer, and the
 * skin chosen now.
 */
using System;
using System.Collections.Generic;

namespace Robot.Layer3.Common.World.Items.Customization
{
	public class CustomizationData
	{
		public string ItemId { get; }
		public string OriginSkinId { get; }
		public IEnumerable<ItemSkin> ItemSkins { get; }
		public ItemSkin SelectedItemSkin { get; set; }

		public CustomizationData(string itemId, string originSkinId, IEnumerable<ItemSkin> itemSkins)
		{
			ItemId = itemId;
			OriginSkinId = originSkinId;
			ItemSkins = itemSkins;

			// The first skin whose id equals the origin id becomes the selection; if none matches,
			// SelectedItemSkin stays null.
			foreach (var skin in itemSkins)
			{
				if (skin.Id.Equals(originSkinId))
				{
					SelectedItemSkin = skin;
					break;
				}
			}
		}
	}
}
