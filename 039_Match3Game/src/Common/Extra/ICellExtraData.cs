/*
 * Cell extra data keyed by a required ExtraId; its validation hook is serializer-only and cannot
 * be called directly.
 */
using System;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	public interface ICellExtraData
	{
		[YuzuAfterDeserialization]
		[Obsolete("Yuzu only", true)]
		void OnValidateAfterDeserialization();

		[YuzuRequired]
		[TangerineIgnore]
		string ExtraId { get; set; }
	}
}
