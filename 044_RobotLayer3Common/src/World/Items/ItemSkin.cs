/*
 * Adds a display name and a PNG thumbnail path to a skin's id and cost; the editor labels each
 * skin by its Name, not its id.
 */
using System;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.World.Items
{
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	public class ItemSkin : ItemSkinPurchaseInfo
	{
		[YuzuMember]
		[TangerineFileProperty(new[] { "png" })]
		public string Thumbnail
		{
			get { return thumbnail; }
			[Obsolete("Yuzu Only")] set { thumbnail = value; }
		}

		[YuzuMember]
		public string Name
		{
			get { return name; }
			[Obsolete("Yuzu Only")] set { name = value; }
		}

		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(ItemSkin source) => source.Name;

		private string thumbnail;
		private string name;
	}
}
