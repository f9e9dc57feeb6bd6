/*
 * Condition gating a match-3 level by id, with a change subscription.
 */
using System;

namespace Robot.Layer3.Common.Match3Meta
{
	public interface IMatch3StartCondition
	{
		void Subscribe(Action onChanged);

		bool CheckCondition(Match3LevelId levelId);
	}
}
