/*
 * Pairs a match-3 start condition with the action to run when that condition declines.
 */
using System;

namespace Robot.Layer3.Common.Match3Meta
{
	public class Match3DeclineReason
	{
		public readonly IMatch3StartCondition Condition;
		public readonly Action Reaction;

		public Match3DeclineReason(IMatch3StartCondition condition, Action reaction)
		{
			Condition = condition;
			Reaction = reaction;
		}
	}
}
