using CyvaNex.Common.CascadeEvent;
using Match3.Game;
using Match3.Game.Common.Support;

namespace Robot.Layer3.Common.LogicPresets {
	/// <summary>
	/// Maps a cascade event target to the matching count in a level's play summary.
	/// </summary>
	public class Match3CascadeEventHelper {
		
		
		/// <summary>
		/// Checks run in this fixed order and the first target the description accepts wins, so a
		/// description matching several kinds returns only the earliest count.
		/// </summary>
		public static int GetSumCount(CascadeEventTargetDescription description, ILevelPlaySummary levelPlaySummary) {
			// Collected items are probed with the Create action type, while the booster checks
			// below use Leading.
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.Resource1, ItemKindCollectedEventArg.CollectingActionType.Create))) {
				return levelPlaySummary.Resource1Score;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.Marble1, ItemKindCollectedEventArg.CollectingActionType.Create))) {
				return levelPlaySummary.Marble1Score;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.Marble3, ItemKindCollectedEventArg.CollectingActionType.Create))) {
				return levelPlaySummary.Marble3Score;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.Marble4, ItemKindCollectedEventArg.CollectingActionType.Create))) {
				return levelPlaySummary.Marble4Score;
			}
			
			// From here on, the probes match earned boosters rather than collected items.
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.BoosterMatch3Kite, ItemKindCollectedEventArg.CollectingActionType.Leading))) {
				return levelPlaySummary.EarnedKites;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.BoosterMatch3HorizontalLine, ItemKindCollectedEventArg.CollectingActionType.Leading))) {
				return levelPlaySummary.EarnedHorizontalLines;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.BoosterMatch3VerticalLine, ItemKindCollectedEventArg.CollectingActionType.Leading))) {
				return levelPlaySummary.EarnedVerticalLines;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.BoosterMatch3Bomb3x3, ItemKindCollectedEventArg.CollectingActionType.Leading))) {
				return levelPlaySummary.EarnedBomb3x3Bonuses;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.Lightning, ItemKindCollectedEventArg.CollectingActionType.Leading))) {
				return levelPlaySummary.EarnedLightningBonuses;
			}

			// Zero is returned for any target none of the probes match.
			return 0;
		}
	}
}
