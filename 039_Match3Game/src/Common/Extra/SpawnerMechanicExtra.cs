/*
 * Base for mechanic extras that spawn into spawn areas. It adds a serialized list of area ids,
 * empty unless a list is passed. Subclasses must supply validation and the nested SpawnKinds they
 * produce.
 */
using System.Collections.Generic;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	public abstract class SpawnerMechanicExtra : MechanicExtra
	{
		private List<int> spawnAreasIds;

		[YuzuMember]
		[TangerineIgnore]
		public List<int> SpawnAreasIds
		{
			get { return spawnAreasIds; }
			[System.Obsolete("Yuzu Only"), YuzuOnly]
			set { spawnAreasIds = value; }
		}
		protected SpawnerMechanicExtra(string extraId, int level)
			: this(extraId, level, new List<int>(0)) { }

		protected SpawnerMechanicExtra(string extraId, int level, List<int> spawnAreas)
			: base(extraId, level)
		{
			SpawnAreasIds = spawnAreas;
		}

		protected abstract override void OnValidate();

		public abstract IEnumerable<SpawnKind> GetNestedSpawns();
	}
}
