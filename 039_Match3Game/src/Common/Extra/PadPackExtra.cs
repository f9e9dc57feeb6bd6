/*
 * Describes the PadPack mechanic as a spawner extra whose full constructor also hands a list of
 * spawn area ids to the base. The level-only forms pass a fresh empty list with id "PadPack".
 */
using System.Collections.Generic;
using System.Linq;
using Match3.Game.Common.Extra.EntriesDescription;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики PadPack.\n\nA data set used to create a PadPack mechanic.")]
	public class PadPackExtra : SpawnerMechanicExtra
	{
		public const string DefaultExtraId = "PadPack";

		public PadPackExtra() : this(1)
		{
		}

		public PadPackExtra(int level)
			: this(DefaultExtraId, level, new List<int>(0))
		{
		}

		public PadPackExtra(string extraId, int level, List<int> spawnAreas)
			: base(extraId, level, spawnAreas)
		{
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);

		/// <summary>
		/// Returns an empty sequence, so PadPack declares no nested spawn kinds.
		/// </summary>
		public override IEnumerable<SpawnKind> GetNestedSpawns() => Enumerable.Empty<SpawnKind>();
	}
}
