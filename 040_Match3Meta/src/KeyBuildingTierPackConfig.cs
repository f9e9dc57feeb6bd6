/*
 * Adds a serialized resource cost and unlocking level to a key-building tier pack entry.
 */
using Yuzu;

using Match3.Game;

namespace Match3.Meta
{
	public class KeyBuildingTierPackConfig : TierPackConfig
	{
		[YuzuMember]
		public Resources Cost;
		[YuzuMember]
		public int UnlockingLevel;
	}
}
