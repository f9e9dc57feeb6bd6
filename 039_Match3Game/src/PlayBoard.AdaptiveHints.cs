/*
 * Runs a per-frame coroutine that picks and shows move hints on the board. Adaptive hints
 * subscribed to game conditions are tried first, and a plain move tip follows after a delay. The
 * local functions share the timers, chosen tip, candidate sets and current hint through closure,
 * and board events clear that state through OnBeginMove. When the final cascade starts, the loop
 * ends, unsubscribes its handlers and resets once more. A helper lists the cells of a match
 * rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Mechanics;
using Yuzu;

namespace Match3.Game
{
	public partial class PlayBoard : Board, IPlayBoard, IMatch3BoardMonitorContext, IContextSeeker, IPlagueResolver, IMovingHardTrashResolver, ICellRaceResolver, ILinkedBrickResolver,
		ISyncLinkedBrickResolver, ISpawnerResolver, IColorDamagerResolver, IGoalsResolver, IMatch3EventReactionStrategy.IEnvironment
	{
		/// <summary>
		/// Called when a hint's conditions change. AdaptiveHintsRoutine checks both conditions
		/// itself each frame it looks for a hint, so nothing more is needed here.
		/// </summary>
		private void CheckToShowAdaptiveHint() { }

		private IEnumerator<object> AdaptiveHintsRoutine()
		{
			// hintDuration counts down how long a shown tip stays visible, and hintDelay counts
			// down the wait before a tip appears.
			var hintDuration = 0f;
			var hintDelay = DefaultMatchTipTimer;
			FoundMove? chosenMatchTip = null;
			FoundMove? comboMatchTip = null;
			IEnumerable<SubscribedAdaptiveHint> previousHintCandidates = null;
			IEnumerable<SubscribedAdaptiveHint> adaptiveHintCandidates = null;
			AdaptiveHint adaptiveHint = null;
			// Clears all hint state so the next move starts fresh. The current candidates are kept
			// as previousHintCandidates so that later only newly qualifying candidates reset
			// editor timers.
			void OnBeginMove() {
				ClearComboHighlight();
				hintDuration = 0f;
				hintDelay = DefaultMatchTipTimer;
				chosenMatchTip = null;
				comboMatchTip = null;
				previousHintCandidates = adaptiveHintCandidates;
				adaptiveHintCandidates = null;
				adaptiveHint?.Hide();
				adaptiveHint = null;
			};
			// The hasMoves flag is ignored, so any moves-found event resets the hints the same
			// way.
			void OnMovesFound(bool hasMoves) => OnBeginMove();
			// Loaded once before the loop, then used as the finger container of every adaptive
			// hint.
			var fingerOwner = AssetsManager.Instance.GetSimpleSync<Widget>(Match3GlobalEnvironment.Instance.GetPathToDataResource(@"Shell/TutorialDialog")).Value;
			OnBeginTurn += OnBeginMove;
			OnBeginDummyTurn += OnBeginMove;
			OnAreaChanged += OnBeginMove;
			OnAllMovesFound += OnMovesFound;
			while (!FinalCascadeActive)
			{
				// Yielding at the start of each pass makes every pass one frame and lets the event
				// handlers run between passes.
				yield return null;
				if (comboMatchTip.HasValue)
				{
					UpdateComboHighlight(Task.Current.Delta, comboMatchTip);
				}
				// A double tap matches when the bonus kind at LeftTop maps to the target. For
				// Match3, an empty or unparseable Extra accepts any move; otherwise
				// CanSwapForMatch3 must accept the move with that kind. Targets not handled above
				// need both cells' kinds to map to the target as a combo.
				bool MatchesHint(SubscribedAdaptiveHint hintType, in FoundMove move)
				{
					var target = hintType.hintType.Target;
					var leftTopCell = GetCell(move.LeftTop);
					if (move.Type == MoveType.DoubleTap) {
						var bonusKind = leftTopCell.Item?.kind;
						return bonusKind.HasValue && AdaptiveHintType.TryGetBonusTarget(bonusKind.Value, out var bonusTarget) && target == bonusTarget;
					}
					if (target == AdaptiveHintTargets.Match3) {
						var extra = hintType.hintType.Extra;
						return string.IsNullOrWhiteSpace(extra) || !extra.TryParseEnum(out ItemKind kind) || CanSwapForMatch3(move, kind);
					}
					if (target == AdaptiveHintTargets.Butter) {
						return CanSwapForButter(move);
					}
					if (target == AdaptiveHintTargets.MatchAround) {
						return CanSwapForMatchAround(move);
					}
					var rightBottomCell = GetCell(move.RightBottom);
					var leftTopKind = leftTopCell.Item?.kind;
					var rightBottomKind = rightBottomCell.Item?.kind;
					return leftTopKind.HasValue && rightBottomKind.HasValue &&
						AdaptiveHintType.TryGetComboTarget(leftTopKind.Value, rightBottomKind.Value, out var comboTarget) && target == comboTarget;
				};
				AdaptiveHint CreateAdaptiveHint(in FoundMove move)
				{
					var position = move.LeftTop;
					var direction = move.Direction;
					if (direction != Direction.Undefined) {
						// Determine which of two cells first completes a linear match
						var match = CheckMatchForTip(move.LeftTop, direction.IsHorizontal(), new HashSet<Item>());
						// If the linear match found from LeftTop does not contain LeftTop, the
						// finger starts at RightBottom and points the opposite way.
						if (match.MatchedItems != null && !match.MatchedItems.Exists(item => item.cell.Coordinate == position)) {
							position = move.RightBottom;
							direction = direction.Inverse();
						}
					}
					var hintParams = new AdaptiveHintParams {
						FingersContainer = fingerOwner,
						Position = position,
						Direction = direction
					};
					return new AdaptiveHint(this, in hintParams);
				};
				bool TryGetAdaptiveHintAndMove(IEnumerable<SubscribedAdaptiveHint> hintTypes, IEnumerable<FoundMove> moves, out AdaptiveHint foundHint, out FoundMove foundMove)
				{
					// Hint types are the outer loop, so the first matching type wins even if a
					// later type has a higher-priority move. Within a type, the earliest priority
					// with any move wins, and one of its moves is picked at random.
					foreach (var hintType in hintTypes)
					{
						for (var priority = SwapPriority.GoalBonusSpawn; priority <= SwapPriority.Regular; priority++)
						{
							var filteredMoves = MovesByPriority(moves, (int)priority).Where(move => MatchesHint(hintType, in move));
							if (filteredMoves.Any())
							{
								foundMove = filteredMoves.GetRandom();
								foundHint = CreateAdaptiveHint(in foundMove);
								return true;
							}
						}
					}
					foundHint = null;
					foundMove = default;
					return false;
				}
				if (chosenMatchTip != null)
				{
					// Once a tip is chosen, it cycles: visible for MatchHighlightTime, hidden for
					// MatchTipAgainTimer, then shown again, until OnBeginMove clears it.
					if (hintDuration > 0f)
					{
						hintDuration -= Task.Current.Delta;
						if (hintDuration <= 0f) {
							adaptiveHint?.Hide(); 
							hintDelay = Match3GlobalEnvironment.Instance.Config.MatchTipAgainTimer;
						}
					}
					else if (!IsProcessingTurn() && hintDelay > 0f)
					{
						hintDelay -= Task.Current.Delta;
						if (hintDelay <= 0f) {
							hintDuration = LogicBoard.MatchHighlightTime;
							ShowSwapTipHelper(chosenMatchTip.Value);
							adaptiveHint?.Show();
						}
					}
				}
				else if (!SuppressMatchTips && !IsProcessingTurn() && !LockControl() && movesFinder.AreAllMovesFound())
				{
					// Candidates are computed once per move. Only the group with the lowest
					// Priority value is kept: with priorities 1, 1 and 3, both hints with priority
					// 1 stay.
					if (adaptiveHintCandidates == null)
					{
						var candidates = subscribedAdaptiveHints.Where(hint => hint.availabilitySubscription.Check());
						if (candidates.Any())
						{
							var nearestPriority = candidates.Min(hint => hint.hintType.Priority);
							adaptiveHintCandidates = candidates.ToLookup(hint => hint.hintType.Priority)[nearestPriority];
							// previousHintCandidates is null before the first reset, so the first
							// computation changes no editor timers.
							if (BoardMonitor != null && previousHintCandidates != null) // start showing hint is not a reset
							{
								var newCandidates = adaptiveHintCandidates.Except(previousHintCandidates);
								if (newCandidates.Any())
								{
									BoardMonitor.Change((editor) => {
										foreach (var candidate in newCandidates) {
											// Override a fixed target to generate a new one in the editor
											if (editor.MissingBonusTimes.TryGetValue(candidate.hintType.Target, out var _)) {
												editor.MissingBonusTimes[candidate.hintType.Target] = 0;
											}
										}
									});
								}
							}
						}
					}
					if (adaptiveHintCandidates != null)
					{
						if (TryGetAdaptiveHintAndMove(adaptiveHintCandidates.Where(hint => hint.appearanceSubscription.Check()), movesFinder.FoundMoves, out var foundAdaptiveHint, out var foundMove))
						{
							// When both cells hold bonuses or flashes, or are empty because of the
							// ?? true fallback, the move gets the combo highlight instead of the
							// swap helper.
							if (foundMove.Type != MoveType.DoubleTap && (GetCell(foundMove.LeftTop).Item?.IsBonusOrFlash ?? true) && (GetCell(foundMove.RightBottom).Item?.IsBonusOrFlash ?? true)) {
								comboMatchTip = foundMove;
							}
							else {
								ShowSwapTipHelper(foundMove);
							}
							hintDuration = LogicBoard.MatchHighlightTime;
							chosenMatchTip = foundMove;
							adaptiveHint = foundAdaptiveHint;
							adaptiveHint.Show();
							OnHintEmerged?.Invoke(foundMove);
							// Skips the plain-tip countdown for this frame, since a hint is now
							// shown.
							continue;
						}
					}
					// Fallback: once the delay runs out, a plain move tip is shown, but only if no
					// combo highlight is showing.
					if (hintDelay > 0f)
					{
						hintDelay -= Task.Current.Delta;
						if (hintDelay <= 0f)
						{
							UpdateComboHighlight(Task.Current.Delta, null);
							if (!isComboHighlightShown && TryFindMoveTip(movesFinder.FoundMoves, out var foundMove)) {
								hintDuration = LogicBoard.MatchHighlightTime;
								chosenMatchTip = foundMove;
								OnHintEmerged?.Invoke(foundMove);
								ShowSwapTipHelper(foundMove);
							}
						}
					}
				}
			}
			OnBeginTurn -= OnBeginMove;
			OnBeginDummyTurn -= OnBeginMove;
			OnAreaChanged -= OnBeginMove;
			OnAllMovesFound -= OnMovesFound;
			// Hides any hint still shown and clears the state when the coroutine ends.
			OnBeginMove();
		}

		private static IEnumerable<IntVector2> EnumerateMatchCells(MatchRec match)
		{
			// Walks rows from rb.Y down to lt.Y and each row left to right. With lt (0,0) and rb
			// (1,1), it yields (0,1), (1,1), (0,0), (1,0).
			for (var y = match.rb.Y; y >= match.lt.Y; y--)
			{
				for (var x = match.lt.X; x <= match.rb.X; x++)
				{
					yield return new IntVector2(x, y);
				}
			}
		}
	}
}
