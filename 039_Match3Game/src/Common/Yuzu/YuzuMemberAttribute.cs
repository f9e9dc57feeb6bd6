using System;

namespace Match3.Game.Common.Yuzu
{
	/// <summary>
	/// The game's own name for a serialized member; it is read and written as a Yuzu member.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class YuzuMemberAttribute : global::Yuzu.YuzuMember
	{
		public YuzuMemberAttribute(string serializedName = null) : base(serializedName) { }
	}
}
