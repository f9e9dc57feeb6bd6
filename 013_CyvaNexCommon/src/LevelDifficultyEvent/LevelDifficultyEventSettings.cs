/*
 * Editor-made node that the manager loads from its settings path; it lists the difficulty types
 * and the meta used when a level supplies none.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Setup/")]
	public class LevelDifficultyEventSettings : Frame
	{
		[YuzuMember] public List<LevelDifficultyType> DifficultyTypes { get; [Obsolete("Yuzu Only")] set; } = new List<LevelDifficultyType>();

		[YuzuMember] public LevelDifficultyMeta DefaultLevelDifficultyMeta { get; [Obsolete("Yuzu Only")] set; } = new LevelDifficultyMeta();
	}
}
