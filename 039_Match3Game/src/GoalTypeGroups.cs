namespace Match3.Game
{
	/// <summary>
	/// Goal types that are handled alike.
	/// </summary>
	public static class GoalTypeGroups
	{
		public static readonly GoalType[] Resources = { GoalType.Res1, GoalType.Res2, GoalType.Res3 };

		public static readonly GoalType[] Marbles =
		{
			GoalType.Marble1, GoalType.Marble2, GoalType.Marble3, GoalType.Marble4,
			GoalType.Marble5, GoalType.Marble6, GoalType.Marble7, GoalType.Marble8,
		};

		/// <summary>
		/// Goals whose targets are counted on the board itself rather than set by the level.
		/// </summary>
		public static readonly GoalType[] AutoGoals =
		{
			GoalType.HiddenObject, GoalType.Walker, GoalType.Butter, GoalType.Drop, GoalType.Crawler, GoalType.Pad,
			GoalType.Bubble, GoalType.MatchAround, GoalType.HoodedQuadSlices, GoalType.ColorQuadSlices, GoalType.Eggs,
			GoalType.HardBrick, GoalType.HardQuadSlices, GoalType.ColorBrick, GoalType.SyncLinkedBrick, GoalType.SurpriseBox,
		};
	}
}
