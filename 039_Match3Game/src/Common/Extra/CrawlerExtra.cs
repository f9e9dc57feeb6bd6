/*
 * Carries only an id for the Crawler mechanic and implements ICellExtraData directly, so it has no
 * level.
 */
using System;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики Crawler.\n\nA data set used to create a Crawler mechanic.")]
	public class CrawlerExtra : ICellExtraData
	{
		public const string DefaultExtraId = "Crawler";

		public CrawlerExtra() : this("Crawler")
		{
		}

		public CrawlerExtra(string extraId) => ExtraId = extraId;

		public void OnValidateAfterDeserialization()
		{
			// Only null or empty ids are replaced; unlike MechanicExtra's check, a whitespace-only
			// id is kept.
			if (string.IsNullOrEmpty(ExtraId))
			{
				ExtraId = DefaultExtraId;
			}
		}

		public string ExtraId { get; [System.Obsolete("Yuzu only")]set; }
	}
}
