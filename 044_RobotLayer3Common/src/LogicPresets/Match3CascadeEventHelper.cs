/*
 * Maps a cascade event target description to the matching running total in a level play summary,
 * by probing the description with sample collected-item event arguments for marble and booster
 * kinds.
 */
using CyvaNex.Common.CascadeEvent;
using Match3.Game;
using Match3.Game.Common.Support;

namespace Robot.Layer3.Common.LogicPresets {
	public class Match3CascadeEventHelper {
		
		
		/// <summary>
		/// The probes run in a fixed order and the first kind the description accepts decides the
		/// result, so a description accepting several kinds gets only the earliest total; for
		/// example, one accepting both ItemMarble1 and Kite returns Resource1Score and never
		/// reaches EarnedKites.
		/// </summary>
		public static int GetSumCount(CascadeEventTargetDescription description, ILevelPlaySummary levelPlaySummary) {
			// Collected items are probed with the Died action type, while the booster checks
			// below use Spawned.
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.ItemMarble1, ItemKindCollectedEventArg.CollectingActionType.Died))) {
				return levelPlaySummary.Resource1Score;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.ItemMarble4, ItemKindCollectedEventArg.CollectingActionType.Died))) {
				return levelPlaySummary.Marble1Score;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.ItemMarble6, ItemKindCollectedEventArg.CollectingActionType.Died))) {
				return levelPlaySummary.Marble3Score;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.ItemMarble7, ItemKindCollectedEventArg.CollectingActionType.Died))) {
				return levelPlaySummary.Marble4Score;
			}
			
			// From here on each probe counts boosters earned during the level, not collected
			// items.
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.Kite, ItemKindCollectedEventArg.CollectingActionType.Spawned))) {
				return levelPlaySummary.EarnedKites;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.HorizontalBomb, ItemKindCollectedEventArg.CollectingActionType.Spawned))) {
				return levelPlaySummary.EarnedHorizontalLines;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.VerticalBomb, ItemKindCollectedEventArg.CollectingActionType.Spawned))) {
				return levelPlaySummary.EarnedVerticalLines;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.AreaBomb, ItemKindCollectedEventArg.CollectingActionType.Spawned))) {
				return levelPlaySummary.EarnedBomb3x3Bonuses;
			}
			
			if (description.CheckPossibleTarget(new ItemKindCollectedEventArg(
				ItemKind.ItemFlashBombKind, ItemKindCollectedEventArg.CollectingActionType.Spawned))) {
				return levelPlaySummary.EarnedLightningBonuses;
			}

			// A description that accepts none of the probed kinds yields zero instead of an error.
			return 0;
		}
	}
}
