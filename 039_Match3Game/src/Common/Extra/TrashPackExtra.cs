/*
 * Settings for the TrashPack mechanic: a spawner extra with an id and a level, which defaults to
 * 1. Validation uses this class's default id.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики TrashPack.\n\n" +
		"A data set used to create a TrashPack mechanic."
	)]
	public class TrashPackExtra : SpawnerMechanicExtra
	{
		public new const string DefaultExtraId = "TrashPack";

		public TrashPackExtra()
			: this(1) { }

		public TrashPackExtra(int level)
			: this(DefaultExtraId, level) { }

		public TrashPackExtra(string extraId, int level)
			: base(extraId, level) { }

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}

		public override IEnumerable<SpawnKind> GetNestedSpawns()
		{
			// Reports no nested spawns.
			return Enumerable.Empty<SpawnKind>();
		}
	}
}
