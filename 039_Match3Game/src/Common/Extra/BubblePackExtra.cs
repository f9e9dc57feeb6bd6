/*
 * Describes the BubblePack mechanic as a spawner extra that holds only an id and a level. Every
 * constructor ends in the base (extraId, level) call, and after deserialization a blank id falls
 * back to "BubblePack".
 */
using System.Collections.Generic;
using System.Linq;
using Match3.Game.Common.Extra.EntriesDescription;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики BubblePack.\n\nA data set used to create a BubblePack mechanic.")]
	public class BubblePackExtra : SpawnerMechanicExtra
	{
		public const string DefaultExtraId = "BubblePack";

		public BubblePackExtra() : this(1)
		{
		}

		public BubblePackExtra(int level) : this(DefaultExtraId, level)
		{
		}

		public BubblePackExtra(string extraId, int level)
			: base(extraId, level)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);

		/// <summary>
		/// Yields an empty sequence, so BubblePack reports no nested spawn kinds.
		/// </summary>
		public override IEnumerable<SpawnKind> GetNestedSpawns() => Enumerable.Empty<SpawnKind>();
	}
}
