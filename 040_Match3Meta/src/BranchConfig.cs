/*
 * Yuzu-serialized branch data: an unlocking level and level tier pack configs.
 */
using System.Collections.Generic;

namespace Match3.Meta
{
	public class BranchConfig
	{
		[Yuzu.YuzuMember]
		public int UnlockingLevel;

		[Yuzu.YuzuMember]
		public List<LevelTierPackConfig> Levels { get; } = new List<LevelTierPackConfig>();
	}
}
