/*
 * Base for most extras: it stores the id and level and routes the ICellExtraData
 * post-deserialization hook to each subclass's OnValidate.
 */
using System;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	public abstract class MechanicExtra : ICellExtraData
	{
		protected abstract void OnValidate();

		protected MechanicExtra(string extraId, int level)
		{
			ExtraId = extraId;
			Level = level;
		}

		protected void ValidateBaseExtra(string defaultId)
		{
			// Null, empty and whitespace ids all fall back to defaultId; any other id is left
			// unchanged.
			if (string.IsNullOrWhiteSpace(ExtraId))
			{
				ExtraId = defaultId;
			}
		}

		void ICellExtraData.OnValidateAfterDeserialization() => OnValidate();

		[YuzuMember]
		[TangerineIgnore]
		public int Level { get; [System.Obsolete("Yuzu only")]set; }

		public string ExtraId { get; [System.Obsolete("Yuzu only")]set; }
	}
}
