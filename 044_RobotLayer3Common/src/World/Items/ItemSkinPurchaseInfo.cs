/*
 * A skin's id and integer cost, read from serialized data; their setters are marked for Yuzu use
 * only.
 */
using System;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.World.Items
{
	public class ItemSkinPurchaseInfo
	{
		[YuzuMember]
		public string Id
		{
			get { return id; }
			[Obsolete("Yuzu Only")] set { id = value; }
		}

		[YuzuMember]
		public int Cost
		{
			get { return cost; }
			[Obsolete("Yuzu Only")] set { cost = value; }
		}

		private string id;
		private int cost;
	}
}
