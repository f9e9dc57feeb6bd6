/*
 * Marks a cell as belonging to spawn areas by id. Every constructor starts AreasIds with exactly
 * one entry, which is 0 when no area id is given.
 */
using System;
using System.Collections.Generic;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	public class SpawnAreaExtra : ICellExtraData
	{
		public const string DefaultExtraId = "SpawnArea";

		public SpawnAreaExtra() : this(DefaultExtraId, 0)
		{
		}

		public SpawnAreaExtra(int areaId) : this(DefaultExtraId, areaId)
		{
		}

		public SpawnAreaExtra(string extraId, int areaId)
		{
			ExtraId = extraId;
			AreasIds = new List<int>{areaId};
		}

		/// <summary>
		/// Nothing is validated after loading, so a blank ExtraId or an empty AreasIds list stays
		/// as read.
		/// </summary>
		void ICellExtraData.OnValidateAfterDeserialization()
		{
		}

		public string ExtraId { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuRequired]
		[TangerineIgnore]
		public List<int> AreasIds { get; [System.Obsolete("Yuzu only")]set; }
	}
}
