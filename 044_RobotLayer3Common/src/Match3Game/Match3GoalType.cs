/*
 * A goal type definition read through Yuzu. Id is the lookup key and the list entity id.
 * IsResource makes widgets show the collected amount instead of the remaining amount.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3GoalType
	{
		[YuzuMember]
		public string Id { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public bool IsResource { get; [Obsolete("Yuzu Only")] set; }
	}
}
