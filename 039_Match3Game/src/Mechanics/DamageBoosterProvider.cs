namespace Match3.Game.Mechanics
{
	/// <summary>
	/// Goal keys of a mechanic's valueness that stand for no real goal.
	/// </summary>
	public static class DamageBoosterProvider
	{
		/// <summary>Worth counting whatever the level's goals are.</summary>
		public const GoalType AnyTargetGoalType = (GoalType)(-1);
	}

	/// <summary>
	/// The goal key of a mechanic that has no goal of its own: it only stands in the way.
	/// </summary>
	public static class BarrierGoalType<T>
	{
		public const GoalType Id = (GoalType)(-2);
	}
}
