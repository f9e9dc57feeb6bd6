/*
 * Runs scripted board tutorials as iterator coroutines. Each method yields waits and dialog steps
 * taken from an ITutorialsEnvironment, and whatever enumerates it resumes it once each yielded
 * step is done. Most scripts follow the same path: wait for template board states or for a match,
 * swap, slide-down or break; fill a dialog from the string pool; show it with a keyhole highlight;
 * wait for completion and close it; optionally point a second dialog at a goal widget; then finish
 * with a show call that has no dialog. Local lists captured by lambdas carry cell positions
 * between steps, and GetTutorials maps each TutorialType to one enumerator.
 */
namespace Robot.Layer4.Common.Match3Tutorials
{
	using System.Linq;
	using System.Collections.Generic;
	using Lime;
	using Match3.Game;
	using Match3.Game.Boosters;
	using Match3.Game.Mechanics;
	using Match3.Game.Tutorial;
	using Robot.Layer4.Common.Match3;

	public static partial class Match3TutorialsCollection
	{

		/// <summary>
		/// Kite-and-spawner script, run entirely under TutorialType.SpawnerUsages. It waits for
		/// menageries and a spawn, then accepts only a kite match whose matched cells all have
		/// filled neighbours. It keyholes the first menagerie, waits for one more swap, points at
		/// the kites goal, and ends with the menagerie still keyholed.
		/// </summary>
		static IEnumerator<object> TutorialAboutKite(ITutorialsEnvironment environment)
		{
			// Starts null so that the goal block further down can use null-conditional access.
			// There it fetches the kites goal lazily, at the moment it is needed.
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.SpawnerUsages);
			// Created before the loop because the swap predicate lambda captures it. Each search
			// writes the current kite match into this list, and the neighbour test reads it right
			// after the swap.
			var matchCells = new List<IntVector2>();
			yield return environment.WaitForMenageries(TutorialType.SpawnerUsages);
			yield return environment.WaitForSpawn(TutorialType.SpawnerUsages);
			var dialog = environment.CreateTutorialDialog(TutorialType.SpawnerUsages);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Spawners.Text");
			yield return null;
			// Set freshly on every attempt. It becomes true when any neighbour of any matched cell
			// has a null Item, and then the loop discards that swap and waits for another.
			bool hasEmptyNeighbour;
			do {
				// The predicate compares Item?.kind with Kite. An empty cell therefore gives null,
				// which is not equal to Kite, so the cell is skipped instead of throwing.
				yield return environment.WaitForSwap(TutorialType.SpawnerUsages, () =>
				Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Item?.kind == ItemKind.Kite, matchCells));
				// Started on every attempt, including attempts that the neighbour test then
				// rejects. It is broken softly only after the last swap further down.
				environment.StartExplosionTimer(matchCells);
				hasEmptyNeighbour = false;
				// Worked case: if the match is three kites and one neighbour of the middle kite
				// holds no item, the flag becomes true and the loop runs again. If every neighbour
				// of all three cells has an item, the flag stays false and the loop exits.
				foreach (var c in matchCells) {
					foreach (var v in c.Neighbours()) {
						if (environment.GetCell(v).Item == null) {
							hasEmptyNeighbour = true;
						}
					}
				}
			} while (hasEmptyNeighbour);
			// The layout callback places the dialog through the vertical board layout helper. The
			// keyhole frames Menageries[0], so the menageries list must hold at least one widget
			// or the index throws.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardVerticalDialogLayout(c, dialog),
				TutorialType.SpawnerUsages,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.Menageries[0], NeedArrow = false
				}
			);
			// The same dialog is reused with a second text after the highlighted step, so the
			// player completes the follow-up message without a new dialog being created.
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Spawners.BeGoodText");
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.SpawnerUsages);
			// The dialog stays open through one more swap. Only after that swap is the explosion
			// timer broken and the dialog closed, so the text remains visible while the player
			// moves.
			yield return environment.WaitForSwap(TutorialType.SpawnerUsages);
			environment.BreakExplosionTimerSoft();
			dialog.Close();
			// With goal still null, goal?.IsComplete is null, the ! keeps it null, and ?? true
			// makes the test pass. If goal were set and incomplete, !false gives true; if it were
			// complete, the test gives false.
			if (!goal?.IsComplete ?? true) {
				// The ??= style fallback fetches the kites goal only when nothing was assigned
				// earlier. On this path nothing was, so GetGoal is always called here.
				goal = goal ?? environment.GetGoal(GoalType.Kites);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.SpawnerUsages);
				// Converts the goal widget's position into the coordinate space of the tutorial
				// dialog frame, so the dialog and the widget share one origin.
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Spawners.KiteBonus");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.SpawnerUsages,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.SpawnerUsages);
				dialog2.Close();
			}
			// Finishes with no dialog and no layout callback, but keeps a keyhole over the first
			// menagerie without an arrow.
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.SpawnerUsages,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.Menageries[0], NeedArrow = false
				}
			);

		}




		/// <summary>
		/// L-shape bomb script, run under BombBonusLShapeInstruction. It shows an intro, loops
		/// until a bomb match keeps all of its items, highlights those cells with an instruction,
		/// waits for a swap, and then points at the bombs goal. The do loop waits on the bomb
		/// templates before every attempt.
		/// </summary>
		static IEnumerator<object> TutorialBombBonusLShape(
				ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.BombBonusLShapeInstruction);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// The template set is waited on before the intro and before each swap attempt. Its
			// TemplatesNotExists result, negated, also becomes the condition for the final swap.
			var bombTemplates = environment.TutorialTemplates.BombTemplates();
			yield return environment.Wait(bombTemplates, TutorialType.BombBonusLShapeInstruction);
			var dialog = environment.CreateTutorialDialog(TutorialType.BombBonusLShapeInstruction);
			// The profile TextSuffix is appended with no separator. A suffix "X" would make the
			// key read as "TutorialText.BombBonusLShape.ComplexesX".
			dialog.Clarification = environment.StringPool.GetString("TutorialText.BombBonusLShape.Complexes" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.BombBonusLShapeInstruction);
			// Declared outside the loop so that the layout lambda after it captures the value from
			// the accepted attempt. The do body always runs once, so the variable is definitely
			// assigned.
			IntVector2 swapCells1;
			do {
				yield return environment.Wait(bombTemplates, TutorialType.BombBonusLShapeInstruction);
				// Both lists are handed to the search inside the swap predicate. swapCells[1] is
				// read right after, so the search must leave at least two swap positions or the
				// indexer throws.
				yield return environment.WaitForSwap(TutorialType.BombBonusLShapeInstruction,
					() => Match3Helper.FindMatchAroundSwapCells(environment,
								c => environment.GetCell(c).Item.kind == ItemKind.Bomb,
								matchCells,
								swapCells));
				// Copies the X and Y of the second swap cell into a new value. The layout callback
				// below anchors the dialog to that cell.
				swapCells1 = new IntVector2(swapCells[1].X, swapCells[1].Y);
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			// CustomWidgets is a lambda, so the views of matchCells are looked up each time the
			// highlight reads it, not once at this call.
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellDialogLayout(c, swapCells1, dialog);
			}, TutorialType.BombBonusLShapeInstruction,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);
			// Switches the same dialog to the instruction text after the highlighted step and
			// before the completion wait.
			dialog.Clarification = environment.StringPool.GetString("TutorialText.BombBonusLShape.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BombBonusLShapeInstruction);
			// The swap wait condition is the negation of bombTemplates.TemplatesNotExists(), the
			// same template set the loop waited on.
			yield return environment.WaitForSwap(TutorialType.BombBonusLShapeInstruction,
			() => !bombTemplates.TemplatesNotExists());
			// The timer started for the accepted match is broken softly here, after the final swap
			// and before the dialog closes.
			environment.BreakExplosionTimerSoft();
			yield return null;
			dialog.Close();
			// After closing, the dialog is moved to the centre of the swap cells and given that
			// swap's arrow. ToArray passes a snapshot of the list's current contents.
			dialog.Position = environment.GetCellsCenterForSwap(swapCells.ToArray());
			dialog.Arrow = environment.GetArrowForSwap(swapCells.ToArray());
			// goal is null here, so the null-conditional test passes and the block always runs.
			// The bombs goal is fetched inside the block.
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Bombs);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.BombBonusLShapeInstruction);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.BombBonusLShape.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.BombBonusLShapeInstruction,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.BombBonusLShapeInstruction);
				dialog2.Close();
			}
			yield return null;
			// Ends with no dialog, no layout and no highlight argument for this tutorial type.
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.BombBonusLShapeInstruction);
		}

		/// <summary>
		/// After a match, calls TutorialHandler for BombBonusLShapeActivate and shows one text
		/// dialog until it is completed, then closes it. No highlight is shown and no final overlay
		/// call is made.
		/// </summary>
		static IEnumerator<object> TutorialBombBonusLShapeActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.BombBonusLShapeActivate);
			yield return environment.WaitForMatch(TutorialType.BombBonusLShapeActivate);
			// Called after the match wait and before the dialog is created, using the same
			// tutorial type as every other step in this script.
			environment.TutorialHandler(TutorialType.BombBonusLShapeActivate);
			var dialog = environment.CreateTutorialDialog(TutorialType.BombBonusLShapeActivate);
			// Unlike the literal keys elsewhere, this text key comes from TutorialKeys and gets no
			// profile suffix.
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.BombBonusLShapeActivate);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BombBonusLShapeActivate);
			dialog.Close();
		}

		/// <summary>
		/// After a match, finds the bomb cells at a cell and highlights them with the dialog
		/// anchored to the first one. It then completes, closes, points at the bombs goal and
		/// clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialBombBonusSwapActivation(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.BombBonusSwapActivation);
			yield return environment.WaitForMatch(TutorialType.BombBonusSwapActivation);
			environment.TutorialHandler(TutorialType.BombBonusSwapActivation);
			var matchCells = new List<IntVector2>();
			// Runs once, synchronously, right after the match wait. matchCells[0] is read next, so
			// the search must find at least one bomb cell.
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.Bomb, matchCells);
			var swapCells = new List<IntVector2>();
			// Only the first matched cell is used, as the single anchor for the dialog layout.
			swapCells.Add(matchCells[0]);
			var dialog = environment.CreateTutorialDialog(TutorialType.BombBonusSwapActivation);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.BombBonusSwapActivation.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellDialogLayout(c, swapCells[0], dialog);
			}, TutorialType.BombBonusSwapActivation,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BombBonusSwapActivation);
			dialog.Close();

			yield return null;
			// goal is still null, so this block always runs and fetches the bombs goal.
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Bombs);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.BombBonusSwapActivation);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.BombBonusSwapActivation.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.BombBonusSwapActivation,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.BombBonusSwapActivation);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.BombBonusSwapActivation);
		}

		/// <summary>
		/// T-shape bomb script. It has the same flow as the L-shape one under BombBonusTShape,
		/// except that the intro dialog keyholes the whole tutorial board view.
		/// </summary>
		static IEnumerator<object> TutorialBombBonusTShape(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.BombBonusTShape);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var bombTemplates = environment.TutorialTemplates.BombTemplates();
			yield return environment.Wait(bombTemplates, TutorialType.BombBonusTShape);
			var dialog = environment.CreateTutorialDialog(TutorialType.BombBonusTShape);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.BombBonusTShape.Complexes" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			// The intro keyhole frames the whole board view, with no arrow.
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.BombBonusTShape,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// Holds the second swap cell of the attempt the loop accepts; the layout lambda
			// further down reads it.
			IntVector2 swapCells1;
			do {
				yield return environment.Wait(bombTemplates, TutorialType.BombBonusTShape);
				// The search receives matchCells and swapCells; swapCells[1] is indexed next, so
				// at least two swap positions are needed.
				yield return environment.WaitForSwap(TutorialType.BombBonusTShape,
					() => Match3Helper.FindMatchAroundSwapCells(environment,
								c => environment.GetCell(c).Item.kind == ItemKind.Bomb,
								matchCells,
								swapCells));
				swapCells1 = new IntVector2(swapCells[1].X, swapCells[1].Y);
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellDialogLayout(c, swapCells1, dialog);
			}, TutorialType.BombBonusTShape,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.BombBonusTShape.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BombBonusTShape);
			// The dialog stays open through this swap. Its condition negates TemplatesNotExists on
			// the bomb templates.
			yield return environment.WaitForSwap(TutorialType.BombBonusTShape,
			() => !bombTemplates.TemplatesNotExists());
			environment.BreakExplosionTimerSoft();
			yield return null;
			dialog.Close();
			// Moves the closed dialog to the centre of the swap cells with that swap's arrow. The
			// goal step below does not reuse this dialog.
			dialog.Position = environment.GetCellsCenterForSwap(swapCells.ToArray());
			dialog.Arrow = environment.GetArrowForSwap(swapCells.ToArray());

			// Passes on first arrival because goal is null, then fetches the bombs goal.
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Bombs);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.BombBonusTShape);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.BombBonusTShape.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.BombBonusTShape,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.BombBonusTShape);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.BombBonusTShape);
		}

		/// <summary>
		/// After a match, runs TutorialHandler for BombBonusTShapeActivate and shows the
		/// TutorialKeys text until it is completed, then closes the dialog.
		/// </summary>
		static IEnumerator<object> TutorialBombBonusTShapeActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.BombBonusTShapeActivate);
			yield return environment.WaitForMatch(TutorialType.BombBonusTShapeActivate);
			environment.TutorialHandler(TutorialType.BombBonusTShapeActivate);
			var dialog = environment.CreateTutorialDialog(TutorialType.BombBonusTShapeActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.BombBonusTShapeActivate);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BombBonusTShapeActivate);
			dialog.Close();
		}

		/// <summary>
		/// Finds brick cells, then waits on each one until at most one of them still holds an item.
		/// It highlights them with the brick info text, points at the content goal, and clears the
		/// overlay.
		/// </summary>
		static IEnumerator<object> TutorialBrickInfo(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.BrickInfo);
			var matchCells = new List<IntVector2>();
			// The search runs once up front. The loop below reuses this fixed set of positions on
			// every pass.
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.Brick, matchCells);
			do {
				foreach(var p in matchCells) {
					var content = environment.GetCell(p).Content;
					// Cells whose Content is a beatable brick or a tribrick are waited on until
					// the cell itself reports IsMatch. Any other cell waits for a match event at
					// exactly position p.
					if (content != null && (MechanicFactory.IsBeatableBrick(content) || content.IsType<TribrickType>())) {
						yield return environment.Wait(() => environment.GetCell(p).IsMatch());
					} else {
						yield return environment.WaitForMatch(TutorialType.BrickInfo,
							c => c == p);
					}
				}
				// Sometimes brick matching may cause bad match, so waiting until enough cells destroyed
			} while (matchCells.Count(c => environment.GetCell(c).Item != null) > 1);
			var dialog = environment.CreateTutorialDialog(TutorialType.BrickInfo);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.BrickInfo);
			yield return null;
			// The highlight omits NeedArrow, so it keeps the TutorialHighlight default.
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.BrickInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BrickInfo);
			dialog.Close();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// GoalType.Content is the goal fetched here.
				goal = goal ?? environment.GetGoal(GoalType.Content);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.BrickInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.BrickInfo.Goal");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.BrickInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.BrickInfo);
				dialog2.Close();
			}

			yield return environment.CreateAndShowTutorial(null, null, TutorialType.BrickInfo);
		}

		/// <summary>
		/// Brick swipe script. It waits for swipe templates, then loops until a brick match keeps
		/// all of its items, highlights the match with the layout anchored to both swap cells, and
		/// waits for one more swap. It has no goal step and no final overlay call.
		/// </summary>
		static IEnumerator<object> TutorialBrickSwipe(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.BrickSwipe);
			var matchCells = new List<IntVector2>();
			var swipeTemplates = environment.TutorialTemplates.SwipeTemplates();
			yield return environment.Wait(swipeTemplates, TutorialType.BrickSwipe);
			var dialog = environment.CreateTutorialDialog(TutorialType.BrickSwipe);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.BrickSwipe.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.BrickSwipe,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// Declared outside the loop so the layout lambda captures the accepted attempt's two
			// swap cells.
			List<IntVector2> swapCells1;
			do {
				yield return environment.Wait(swipeTemplates, TutorialType.BrickSwipe);
				// A new list is made on every attempt and handed to WaitForSwap, so positions left
				// from a rejected attempt cannot leak into the next one.
				var swapCells = new List<IntVector2>();
				yield return environment.WaitForSwap(TutorialType.BrickSwipe, swapCells,
					() => Match3Helper.FindMatchAroundSwapCells(environment,
						c => environment.GetCell(c).Item.kind == ItemKind.Brick,
						matchCells)
					);
				// Copies both swap coordinates into a new two-element list. The reads of
				// swapCells[0] and [1] require WaitForSwap to have filled at least two positions.
				swapCells1 = new List<IntVector2>();
				swapCells1.Add(new IntVector2(swapCells[0].X, swapCells[0].Y));
				swapCells1.Add(new IntVector2(swapCells[1].X, swapCells[1].Y));
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells1.ToArray(), dialog);
			}, TutorialType.BrickSwipe,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);

			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BrickSwipe);
			// The final swap condition negates TemplatesNotExists on the swipe templates. The
			// timer break and the close follow it.
			yield return environment.WaitForSwap(TutorialType.BrickSwipe, () => !swipeTemplates.TemplatesNotExists());
			environment.BreakExplosionTimerSoft();
			yield return null;
			dialog.Close();
		}

		/// <summary>
		/// Shows the bubble pack dialog, waits a step delay, and, if the bubbles goal is still
		/// incomplete, points a BubblePackShowIcon dialog at its widget. That dialog closes right
		/// after showing, with no completion wait.
		/// </summary>
		static IEnumerator<object> TutorialBubblePack(ITutorialsEnvironment environment)
		{
			// Fetched before anything else and read with goal.IsComplete and goal.Widget without a
			// null test, so the level needs a bubbles goal or this throws.
			var goal = environment.GetGoal(GoalType.Bubbles);
			yield return environment.ShowPackDialog(TutorialType.BubblePack, GoalType.Bubbles);
			yield return environment.TutorialStepDelay;
			yield return null;
			if (!goal.IsComplete) {
				var dialog = environment.CreateTutorialDialog(TutorialType.BubblePackShowIcon);
				dialog.Position = goal.Widget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog.Clarification = environment.StringPool.GetString("TutorialText.BubblePack.BubbleGoal");
				yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.BubblePackShowIcon,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				dialog.Close();
			}
		}

		/// <summary>
		/// Bubbles script. It shows the first-part text, loops until a marble-or-bomb match keeps
		/// all its items, clears the overlay, waits until the bubble templates disappear, then
		/// highlights the match with a second text and points at the bubbles goal.
		/// </summary>
		static IEnumerator<object> TutorialBubbles(ITutorialsEnvironment environment)
		{
			// Fetched up front and later read without a null test, so a bubbles goal must exist.
			var bubbleGoal = environment.GetGoal(GoalType.Bubbles);
			environment.WaitForParentSceneBecomeActive(TutorialType.BubblesInstruction);
			var dialog = environment.CreateTutorialDialog(TutorialType.BubblesInstruction);
			var clarification = environment.StringPool.GetString("TutorialText.Bubbles.FirstPart");
			dialog.Clarification = clarification;
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var bubbleTemplates = environment.TutorialTemplates.BubbleTemplates();
			yield return environment.Wait(bubbleTemplates, TutorialType.BubblesInstruction);
			yield return null;
			// The layout lambda reads swapCells when it is called, not now. At this point the list
			// has no entries; WaitForSwap fills it later.
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.BubblesInstruction,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			do {
				yield return environment.Wait(bubbleTemplates, TutorialType.BubblesInstruction);
				// swapCells is passed to WaitForSwap and reused across attempts. The same list is
				// anchored to by both layout lambdas.
				yield return environment.WaitForSwap(TutorialType.BubblesInstruction, swapCells,
					() => Match3Helper.FindMatchAroundSwapCells(environment,
						c => environment.GetCell(c).Item.kind.IsMarbleOrBomb(),
						matchCells));
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			// Called once, after the accepted attempt and before the overlay is cleared.
			environment.SuppressAllTipsTimers();
			// Clears the overlay in the middle of the script while the board resolves. The dialog
			// is shown again after the templates disappear.
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.BubblesInstruction);
			yield return null;
			// This Wait takes only a lambda, with no tutorial type. It resumes when
			// TemplatesNotExists reports true.
			yield return environment.Wait(() => bubbleTemplates.TemplatesNotExists());
			yield return environment.TutorialStepDelay;
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Bubbles.BumpToFill");
			yield return environment.CreateAndShowTutorial(dialog, c => {
				// Anchors to swapCells[0], so WaitForSwap must have filled at least one position.
				environment.UpdateBoardCellDialogLayout(c, swapCells[0], dialog);
			}, TutorialType.BubblesInstruction,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.BubblesInstruction);
			// The timer is broken after completion here, with no further swap wait, unlike the
			// bomb scripts.
			environment.BreakExplosionTimerSoft();
			dialog.Close();
			dialog.Position = environment.GetCellsCenterForSwap(swapCells.ToArray());
			dialog.Arrow = environment.GetArrowForSwap(swapCells.ToArray());
			// Read without a null test; the goal fetched at the top must exist.
			if (!bubbleGoal.IsComplete) {
				var goalWidget = bubbleGoal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.BubblesInstruction);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Bubbles.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.BubblesInstruction,
					new TutorialHighlight {
						UseKeyhole = true, Widget = bubbleGoal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.BubblesInstruction);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.BubblesInstruction);
		}


		/// <summary>
		/// Butter script. It shows the instruction over the whole board, waits for a swap, records
		/// cells with content around that swap, points at the butter goal, then waits for matches
		/// at the first recorded cell until its content is gone.
		/// </summary>
		static IEnumerator<object> TutorialButter(ITutorialsEnvironment environment)
		{
			// Used later without a null test, so a butter goal must exist.
			var goal = environment.GetGoal(GoalType.Butter);
			environment.WaitForParentSceneBecomeActive(TutorialType.Butter);
			var dialog = environment.CreateTutorialDialog(TutorialType.Butter);
			var clarification = environment.StringPool.GetString("TutorialText.Butter.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			dialog.Clarification = clarification;
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var butterTemplates = environment.TutorialTemplates.ButterTemplates();
			yield return environment.Wait(butterTemplates, TutorialType.Butter);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			},  TutorialType.Butter,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// Completed and closed before the swap, so the player makes the move with no dialog on
			// screen.
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Butter);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.Butter, () => !butterTemplates.TemplatesNotExists());
			// Runs once after the swap. matchCells[0] is the one cell watched by the loop at the
			// end.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Content != null, matchCells);
			yield return null;
			if (!goal.IsComplete) {
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.Butter);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Butter.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Butter,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Butter);
				dialog2.Close();
			}
			// Each match event at matchCells[0] is followed by a content check. If Content is
			// still there, the wait repeats, and it stops only when the cell's Content becomes
			// null.
			do {
				yield return environment.WaitForMatch(TutorialType.Butter,
					c => c == matchCells[0]);
			} while (environment.GetCell(matchCells[0]).Content != null);
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Butter);
		}

		/// <summary>
		/// Like the butter script, but the text key comes from TutorialKeys with the profile
		/// suffix. The dialog is completed only after the swap, and there is no final overlay call.
		/// </summary>
		static IEnumerator<object> TutorialButterAgain(ITutorialsEnvironment environment)
		{

			var goal = environment.GetGoal(GoalType.Butter);
			environment.WaitForParentSceneBecomeActive(TutorialType.ButterAgain);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var butterTemplates = environment.TutorialTemplates.ButterTemplates();
			yield return environment.Wait(butterTemplates, TutorialType.ButterAgain);
			var dialog = environment.CreateTutorialDialog(TutorialType.ButterAgain);
			// The TutorialKeys value is concatenated with TextSuffix, so the key varies with the
			// profile.
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.ButterAgain + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.ButterAgain,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// The swap happens while the intro dialog is still shown; its completion wait comes
			// after.
			yield return environment.WaitForSwap(TutorialType.ButterAgain, () => !butterTemplates.TemplatesNotExists());
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ButterAgain);
			dialog.Close();
			yield return null;
			if (!goal.IsComplete) {
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.ButterAgain);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Butter.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.ButterAgain,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.ButterAgain);
				dialog2.Close();
			}
		}

		/// <summary>
		/// After a match, runs the Ice handler and shows the Ice text until it is completed. Every
		/// step passes TutorialType.Ice.
		/// </summary>
		static IEnumerator<object> TutorialChains(ITutorialsEnvironment environment)
		{

			environment.WaitForParentSceneBecomeActive(TutorialType.Ice);
			yield return environment.WaitForMatch(TutorialType.Ice);
			environment.TutorialHandler(TutorialType.Ice);
			var dialog = environment.CreateTutorialDialog(TutorialType.Ice);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.Ice);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Ice);
		}
		/// <summary>
		/// Colour brick script. It waits for a brick to slide down and for a swap matching at the
		/// swap cells, then compares the colours of two matched items. Only when they differ does
		/// it explain the change, wait for the brick to break, and point at the content goal.
		/// </summary>
		static IEnumerator<object> TutorialColorBrick(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.ColorBrick);
			// The null check before .kind makes empty cells false instead of throwing.
			yield return environment.WaitForSlideDown(TutorialType.ColorBrick,  c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind == ItemKind.Brick);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// FindMatchAtSwapCells is used here, not the around-swap search. Its results are
			// indexed at 0 and 3 below.
			yield return environment.WaitForSwap(TutorialType.ColorBrick, swapCells,
				() => Match3Helper.FindMatchAtSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.Brick,
					matchCells)
				);
			//Checking if brick and marble of the same color
			var expCol = environment.GetCell(matchCells[0]).Item;
			// matchCells must hold at least four positions. The Gem of the item at index 3 is
			// compared with the Gem at index 0, so the order in which the search fills the list
			// decides which two cells are compared.
			Gem color = environment.GetCell(matchCells[3]).Item.Gem; 
			// true when the two Gems differ. It gates every later step except the final overlay
			// call.
			bool changing = color != expCol.Gem; 
			var dialog = environment.CreateTutorialDialog(TutorialType.ColorBrick);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.ColorBrick.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.ColorBrick,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);

			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ColorBrick);
			dialog.Close();

			yield return null;
			if (changing) { //If marble with different color, telling that it changes
				//saving position when different color (to show it again later)
				var prevDialogPosition = environment.GetCellsCenterForSwap(swapCells.ToArray());
				yield return environment.WaitForMatch(TutorialType.ColorBrick, c => c == matchCells[0]); //marble matches, now brick changes
				dialog.Close();
				dialog.Clarification = environment.StringPool.GetString("TutorialText.ColorBrick.InstructionWaitChange" + environment.UserData.Configuration.Profile.TextSuffix);
				// Moves the dialog to the centre of the matched cells for the wait-change text,
				// while the earlier swap-centre position is kept in prevDialogPosition.
				dialog.Position = environment.GetCellsCenterForSwap(matchCells.ToArray());
				//tutorial clarification
				yield return environment.CreateAndShowTutorial(dialog, c => {
					environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog);
				}, TutorialType.ColorBrick,
					new TutorialHighlight {
						UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ColorBrick);
				dialog.Close();
				yield return null;
				yield return environment.WaitForBreak(TutorialType.ColorBrick, c => c == matchCells[0]);  //brick breaks
				dialog.Clarification = environment.StringPool.GetString("TutorialText.ColorBrick.InstructionChanged" + environment.UserData.Configuration.Profile.TextSuffix);
				// Restores the swap-centre position saved before the first match, so the changed
				// text appears where the first instruction was.
				dialog.Position = prevDialogPosition;

				yield return environment.CreateAndShowTutorial(dialog, c => {
					environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
				}, TutorialType.ColorBrick,
					new TutorialHighlight {
						UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ColorBrick);
				dialog.Close();

				// Inside the changing branch, so a same-colour pair skips the goal step. goal is
				// null here, so the test passes.
				if (!goal?.IsComplete ?? true) {
					goal = goal ?? environment.GetGoal(GoalType.Content);
					yield return environment.TutorialStepDelayRealTime;
					var goalWidget = goal.Widget;
					var dialog2 = environment.CreateTutorialDialog(TutorialType.ColorBrick);
					dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
					dialog2.Clarification = environment.StringPool.GetString("TutorialText.ColorBrick.Goal");
					yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.ColorBrick,
						new TutorialHighlight {
							UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
						}
					);
					yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.ColorBrick);
					dialog2.Close();
				}
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.ColorBrick);
		}

		/// <summary>
		/// Colour quad slices script. It waits for a quad-slice item to slide down and for the
		/// templates, shows the instruction, waits for a swap and for a matching highlight, then
		/// points at the colours goal.
		/// </summary>
		static IEnumerator<object> TutorialColorQuadSlices(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.ColorQuadSlices);
			// The null check before .kind keeps empty cells from throwing.
			yield return environment.WaitForSlideDown(TutorialType.ColorQuadSlices,  c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind == ItemKind.QuadSlices);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var colorQuadSlices = environment.TutorialTemplates.ColorQuadSliceTemplates();
			yield return environment.Wait(colorQuadSlices, TutorialType.ColorQuadSlices);
			var dialog = environment.CreateTutorialDialog(TutorialType.ColorQuadSlices);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.ColorQuadSlices.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.ColorQuadSlices,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ColorQuadSlices);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.ColorQuadSlices, () => !colorQuadSlices.TemplatesNotExists());
			yield return null;
			// Yielded after the swap and one empty step; the predicate passes cells that report
			// IsMatch.
			yield return environment.WaitForHighlight(TutorialType.ColorQuadSlices, c => environment.GetCell(c).IsMatch());
			if (!goal?.IsComplete ?? true) {
				// Fetches the colours goal; goal is null on arrival, so the block always runs.
				goal = goal ?? environment.GetGoal(GoalType.Colors);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.ColorQuadSlices);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.ColorQuadSlices.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.ColorQuadSlices,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.ColorQuadSlices);
				dialog2.Close();
			}

			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.ColorQuadSlices);
		}

		/// <summary>
		/// Finds bonus cells at a cell, waits for a match at each until at most one keeps its item,
		/// highlights them, points a second dialog at the same cells, and clears the overlay.
		/// </summary>
		static IEnumerator<object> ComboBonus(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.ComboBonus);
			var matchCells = new List<IntVector2>();
			// The search runs once before the loop. The list is then reused unchanged on every
			// pass.
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.IsBonus, matchCells);
			do {
				// Waits in list order: the wait for the next cell begins only after a match at the
				// previous position.
				foreach(var p in matchCells) {
					yield return environment.WaitForMatch(TutorialType.ComboBonus,
						c => c == p);
				}
				// Started on each pass, including passes the count test sends back.
				environment.StartExplosionTimer(matchCells);
				// Sometimes brick matching may cause bad match, so waiting until enough cells destroyed
			} while (matchCells.Count(c => environment.GetCell(c).Item != null) > 1);
			var dialog = environment.CreateTutorialDialog(TutorialType.ComboBonus);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.ComboBonus);
			yield return null;
			// Anchors to matchCells[1], so the search must have found at least two bonus cells.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.ComboBonus,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ComboBonus);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			if (!goal?.IsComplete ?? true) {
				// The mask combines Marbles and Colors with bitwise OR into one GoalType argument.
				goal = goal ?? environment.GetGoal(GoalType.Marbles | GoalType.Colors);
				yield return environment.TutorialStepDelayRealTime;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.ComboBonus);
				// Unlike most goal steps, dialog2 sits at the centre of the matched cells with a
				// swap arrow, not at the goal widget.
				dialog2.Position = environment.GetCellsCenterForSwap(matchCells.ToArray());
				dialog2.Arrow = environment.GetArrowForSwap(matchCells.ToArray());
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.ComboBonus.Goal" + environment.UserData.Configuration.Profile.TextSuffix);
				yield return environment.CreateAndShowTutorial(dialog2, c => {
						environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog2);
				}, TutorialType.ComboBonus,
					new TutorialHighlight {
						UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.ComboBonus);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.ComboBonus);
		}

		/// <summary>
		/// Finds non-fold cells through the helper, highlights them with the cover fold text, then
		/// points at the folds goal and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialCoverFoldInfo(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.CoverFoldInfo);
			var matchCells = new List<IntVector2>();
			// The predicate keeps cells whose IsFold is false.
			Match3Helper.FindMatchesAndWait(environment, c => !environment.GetCell(c).IsFold, matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.CoverFoldInfo);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.CoverFoldInfo);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.CoverFoldInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.CoverFoldInfo);
			dialog.Close();
			//Show goal
			yield return null;
			if (!goal?.IsComplete ?? true) { 
				// Fetches the folds goal on first arrival.
				goal = goal ?? environment.GetGoal(GoalType.Folds); 
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.CoverFoldInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.CoverFoldInfo.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.CoverFoldInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.CoverFoldInfo);
				dialog2.Close();
			}
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.CoverFoldInfo);
		}

		/// <summary>
		/// Fold swipe script. It waits for fold swipe templates, shows the board, loops until a
		/// fold match keeps all items, highlights it against both swap cells, waits for one more
		/// swap, and points at the folds goal.
		/// </summary>
		static IEnumerator<object> TutorialCoverFoldSwipe(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.CoverFoldSwipe);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// SwipeTemplateFolds supplies both the initial wait and the final swap condition.
			var swipeTemplates = environment.TutorialTemplates.SwipeTemplateFolds();
			yield return environment.Wait(swipeTemplates, TutorialType.CoverFoldSwipe);
			var dialog = environment.CreateTutorialDialog(TutorialType.CoverFoldSwipe);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.CoverFold.InstructionSwipe");
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.CoverFoldSwipe,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			List<IntVector2> swapCells1;
			do {
				// Unlike the other swap loops, no template wait precedes each attempt, and the
				// same swapCells list is reused across attempts.
				yield return environment.WaitForSwap(TutorialType.CoverFoldSwipe, swapCells,
					() => Match3Helper.FindMatchAroundSwapCells(environment,
						c => environment.GetCell(c).IsFold,
						matchCells)
					);
				// Copies both swap positions. WaitForSwap must have filled at least two.
				swapCells1 = new List<IntVector2>();
				swapCells1.Add(new IntVector2(swapCells[0].X, swapCells[0].Y));
				swapCells1.Add(new IntVector2(swapCells[1].X, swapCells[1].Y));
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells1.ToArray(), dialog);
			}, TutorialType.CoverFoldSwipe,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.CoverFoldSwipe);
			yield return environment.WaitForSwap(TutorialType.CoverFoldSwipe, () => !swipeTemplates.TemplatesNotExists());
			environment.BreakExplosionTimerSoft();
			dialog.Close();

			//Show goal
			yield return null;
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Folds); 
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.CoverFoldInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.CoverFoldInfo.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.CoverFoldInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.CoverFoldInfo);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.CoverFoldSwipe);
		}

		/// <summary>
		/// Finds crawler-area cells, waits on each, shows the help text anchored to the second
		/// cell, switches to the instruction text, and then points at the crawler targets goal.
		/// </summary>
		static IEnumerator<object> TutorialCrawlerAreaInfo(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.CrawlerAreaInfo);
			var matchCells = new List<IntVector2>();
			// GetCellSafely with ?. and ?? false treats a null cell as outside the crawler area
			// instead of throwing.
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCellSafely(c)?.IsCrawlerArea ?? false, matchCells);
			foreach(var p in matchCells) {
				// One Wait is yielded per found cell, in list order, each with a lambda that
				// returns that cell.
				yield return environment.Wait(()=> environment.GetCell(p), TutorialType.CrawlerAreaInfo);
			}
			var dialog = environment.CreateTutorialDialog(TutorialType.CrawlerAreaInfo);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.CrawlerArea.Help" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			// Anchors to matchCells[1], so at least two crawler-area cells must be found.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.CrawlerAreaInfo, 
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// Text is changed after the highlighted step so that the completion wait shows the
			// instruction.
			dialog.Clarification = environment.StringPool.GetString("TutorialText.CrawlerArea.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.CrawlerAreaInfo);
			dialog.Close();
			yield return null;
			//Show goal
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// Fetches the crawler targets goal on first arrival.
				goal = goal ?? environment.GetGoal(GoalType.CrawlerTargets);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.CrawlerAreaInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.CrawlerArea.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.CrawlerAreaInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.CrawlerAreaInfo);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.CrawlerAreaInfo);
		}


		/// <summary>
		/// Waits for a crawler-area slide-down and a swap matching crawler cells, shows the
		/// activation text, waits for each matched cell to break, and points a dialog at the
		/// matched cells.
		/// </summary>
		static IEnumerator<object> TutorialCrawlerAreaMatch(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.CrawlerAreaMatch);
			// GetCellSafely keeps the predicate from throwing on positions with no cell.
			yield return environment.WaitForSlideDown(TutorialType.CrawlerAreaMatch,  
				c => environment.GetCellSafely(c)?.IsCrawlerArea ?? false);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			yield return environment.WaitForSwap(TutorialType.CrawlerAreaMatch, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCellSafely(c)?.IsCrawlerArea ?? false,
					matchCells)
				);
			var dialog = environment.CreateTutorialDialog(TutorialType.CrawlerAreaMatch);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.CrawlerArea.Activation" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.CrawlerAreaMatch, 
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.CrawlerAreaMatch);
			dialog.Close();
			yield return null;
			// Waits for a break at each matched position in turn; environment.Get(p) is passed
			// instead of a predicate.
			foreach(var p in matchCells) {
				yield return environment.WaitForBreak(TutorialType.CrawlerAreaMatch, environment.Get(p));
			}
			yield return null;
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.CrawlerTargets);
				yield return environment.TutorialStepDelayRealTime;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.CrawlerAreaMatch);
				// dialog2 is placed over the matched cells with a swap arrow rather than at the
				// goal widget.
				dialog2.Position = environment.GetCellsCenterForSwap(matchCells.ToArray());
				dialog2.Arrow = environment.GetArrowForSwap(matchCells.ToArray());
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.CrawlerArea.GoalActivationInstruction" + environment.UserData.Configuration.Profile.TextSuffix);
				yield return environment.CreateAndShowTutorial(dialog2, c => {
						environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog2);
				}, TutorialType.CrawlerAreaMatch,
					new TutorialHighlight {
						UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.CrawlerAreaMatch);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.CrawlerAreaMatch);
		}

		/// <summary>
		/// Finds line bonus cells at a cell, waits for a match at each, starts the timer, shows the
		/// TutorialKeys text anchored to the second cell, then breaks the timer and clears the
		/// overlay.
		/// </summary>
		static IEnumerator<object> TutorialCrossHammerActivate(ITutorialsEnvironment environment)
		{

			environment.WaitForParentSceneBecomeActive(TutorialType.CrossHammerActivate);
			var matchCells = new List<IntVector2>();
			// Accepts any of the three line bonus kinds: cross, vertical or horizontal.
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.LineBonusCross || environment.GetCell(c).Item.kind == ItemKind.LineBonusVertical || environment.GetCell(c).Item.kind == ItemKind.LineBonusHorizontal, matchCells);
			// Sequential waits: each matched position must see its own match event before the next
			// is awaited.
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.CrossHammerActivate,
					c => c == p);
			}
			// Started only after all the per-cell waits, and broken after the dialog closes.
			environment.StartExplosionTimer(matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.CrossHammerActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.CrossHammerActivate);
			yield return null;
			// matchCells[1] must exist, so the search has to find at least two cells.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.CrossHammerActivate,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.CrossHammerActivate);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.CrossHammerActivate);
		}

		/// <summary>
		/// Allows free runs of the hammer booster and yields the booster dialog with the
		/// CrossHammer | Hammer goal mask and the views of all hammer boosters.
		/// </summary>
		static IEnumerator<object> TutorialCrossHammerUse(ITutorialsEnvironment environment)
		{
			var hammer = environment.GetBooster<HammerBooster>();
			hammer.FreeRunsAllowed = true;
			// b is HammerBooster keeps hammer boosters and any subclasses, and ToArray fixes the
			// set of views at this moment.
			yield return environment.ShowBoosterDialog(TutorialType.CrossHammerUse, GoalType.CrossHammer | GoalType.Hammer, environment.Boosters.List.Where(b =>  b is HammerBooster).Select(b=>b.View).ToArray());
		}






		/// <summary>
		/// Collects conveyor cells, places the dialog half a cell behind the first one against its
		/// fall direction with an arrow along its out direction, waits for templates, shows the
		/// spawner text and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialCustomSpawner(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.CustomSpawner);
			var dialog = environment.CreateTutorialDialog(TutorialType.CustomSpawner);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.CustomSpawner);
			var customCells = new List<IntVector2>();
			// Scans every board cell; a cell whose IsConveyor is true is appended, in board
			// iteration order.
			foreach(var c in environment.Board.Cells) {
				if (environment.GetCell(c).IsConveyor) {
					customCells.Add(c);
				}
			}
			var board = environment.Board;
			var cellSize = board.CellSize;
			// customCells[0] is used throughout, so the board needs at least one conveyor cell.
			var cell = environment.GetCell(customCells[0]);
			var cellWidget = environment.BoardCellPos(customCells[0]);
			// Shifts the position by half a cell against the fall direction. For a fall vector of
			// (0, 1) and a cell size of 80 on both axes, the offset is (0, -40).
			cellWidget += -DirectionHelpers.ToVector(cell.FallDirection) * 0.5f * cellSize;
			dialog.Position = cellWidget;
			// The arrow points along the cell's out direction, as a vector from DirectionHelpers.
			dialog.Arrow = DirectionHelpers.ToVector(cell.OutDirection);
			yield return null; 
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var customSpawnerTemplates = environment.TutorialTemplates.CustomSpawnerTemplates();
			yield return environment.Wait(customSpawnerTemplates, TutorialType.CustomSpawner);
			yield return environment.CreateAndShowTutorial(dialog,
				c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(customCells[0].X, customCells[0].Y), dialog), TutorialType.CustomSpawner,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => customCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.CustomSpawner);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.CustomSpawner);
		}


		/// <summary>
		/// Waits for a gem drop into a cell holding a Wind1 item, then shows the drop text over the
		/// whole board until it is completed, and closes the dialog.
		/// </summary>
		static IEnumerator<object> TutorialDropGeneric(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.DropGeneric);
			// GetCellSafely ?. Item ?. kind turns a missing cell or missing item into null, which
			// is not equal to Wind1.
			yield return environment.WaitForGemDrop(TutorialType.DropGeneric, c => environment.GetCellSafely(c)?.Item?.kind == ItemKind.Wind1);
			var dialog = environment.CreateTutorialDialog(TutorialType.DropGeneric);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.DropGeneric);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog,
				null, TutorialType.DropGeneric,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.DropGeneric);
			dialog.Close();
		}
		/// <summary>
		/// Galantine script. It shows the instruction, waits for a swap that clears the templates,
		/// clears the overlay, then waits for a match around galantine cells and breaks the timer.
		/// </summary>
		static IEnumerator<object> TutorialGalantine(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.Galantine);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var galantineTemplates = environment.TutorialTemplates.GalantineTemplates();
			yield return environment.Wait(galantineTemplates, TutorialType.Galantine);
			var dialog = environment.CreateTutorialDialog(TutorialType.Galantine);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Galantine.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			// The highlight lambda reads matchCells at call time; at this call it has no entries.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog),  TutorialType.Galantine,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Galantine);
			dialog.Close();
			yield return environment.WaitForSwap(TutorialType.Galantine, () => !galantineTemplates.TemplatesNotExists());
			yield return null;
			// The overlay is cleared before the match wait, so that match happens with no dialog.
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Galantine);
			// The callback assigns a new list to matchCells. Lambdas capture the variable, not the
			// list, so any later reading through matchCells sees the new list.
			yield return environment.WaitForMatchAround(TutorialType.Galantine, c => environment.GetCell(c).IsGalantine() , (List<IntVector2> c) => matchCells = c);
			environment.BreakExplosionTimerSoft();
		}
		/// <summary>
		/// Goals overview. It waits for templates, shows the instruction, waits for a swap, and
		/// records cells with items. It then explains the moves goal, waits for a match at the
		/// first recorded cell, and explains the content and score goals when they exist and are
		/// incomplete.
		/// </summary>
		static IEnumerator<object> TutorialGoals(ITutorialsEnvironment environment)
		{
			// as returns null when the goal is missing or of another type; every later use checks
			// for null first.
			var moveGoal = environment.GetGoal(GoalType.MovesCount) as MovesGoal;
			var scoreGoal = environment.GetGoal(GoalType.Score) as LimitedGoal;
			var goalGoal = environment.GetGoal(GoalType.Content) as ContentGoal;
			var dialog = environment.CreateTutorialDialog(TutorialType.Goals);
			// Two dialogs are created and both placed at the board limits group, converted into
			// the dialog frame's space.
			var dialog2 = environment.CreateTutorialDialog(TutorialType.Goals);
			var limitsGroup = environment.GetBoardLimitsGroup();
			var limitsPosition = limitsGroup.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
			dialog.Position = limitsPosition;
			dialog2.Position = limitsPosition;
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var miscTemplates = environment.TutorialTemplates.GoalTemplates();
			yield return environment.Wait(miscTemplates, TutorialType.Goals);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Goals.Instruction");
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog),  TutorialType.Goals,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Goals);
			dialog.Close();
			yield return null;
			yield return environment.WaitForSwap(TutorialType.Goals, () => !miscTemplates.TemplatesNotExists());
			// Runs once after the swap; matchCells[0] from this search drives the match loop
			// below.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Item != null, matchCells);
			yield return null;
			// Shown only when the moves goal exists and is incomplete.
			if (moveGoal != null && !moveGoal.IsComplete) {
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Goals.MovesInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Goals,
					new TutorialHighlight {
						UseKeyhole = true, Widget = moveGoal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Goals);
				dialog2.Close();
			}
			// Repeats the match wait at matchCells[0] until that cell reports IsMatch.
			do {
				yield return environment.WaitForMatch(TutorialType.Goals,
					c => c == matchCells[0]);
			} while (!environment.GetCell(matchCells[0]).IsMatch());
			// With goalGoal null, !null is null and ?? false skips the block. With an incomplete
			// goal, !false gives true and the block runs.
			if (!goalGoal?.IsComplete ?? false) {
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Goals.ContentsInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Goals,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goalGoal.Widget, NeedArrow = true
					}
				);

				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Goals);
				dialog2.Close();
			}
			yield return null;
			// Same null-safe test for the score goal: a missing goal gives false.
			if (!scoreGoal?.IsComplete ?? false) {
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Goals.ScoreInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Goals,
					new TutorialHighlight {
						UseKeyhole = true, Widget = scoreGoal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Goals);
				dialog2.Close();
			}
			yield return null;
		}
		/// <summary>
		/// Waits for a match, shows the gravity cap text over the whole board, waits on the gravity
		/// templates, and waits for a swap that clears them. The dialog is never closed within this
		/// script.
		/// </summary>
		static IEnumerator<object> TutorialGravityCap(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.GravityCap);
			yield return null;
			yield return environment.WaitForMatch(TutorialType.GravityCap);
			var dialog = environment.CreateTutorialDialog(TutorialType.GravityCap);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.GravityCap);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.GravityCap,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var gravityTemplates = environment.TutorialTemplates.GravityTemplates();
			// The Wait on the gravity templates is yielded twice in a row before the swap.
			yield return environment.Wait(gravityTemplates, TutorialType.GravityCap);
			yield return environment.Wait(gravityTemplates, TutorialType.GravityCap);
			yield return environment.WaitForSwap(TutorialType.GravityCap, () => !gravityTemplates.TemplatesNotExists());
		}
		/// <summary>
		/// Finds hard brick cells around the swap, waits for a match at each one, and shows the
		/// TutorialKeys text anchored to the swap cells until it is completed.
		/// </summary>
		static IEnumerator<object> TutorialHardBrickInfo(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.HardBrickInfo);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// Both lists are filled by this synchronous search; swapCells feeds the layout
			// callback.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCellSafely(c)?.IsHardBrick ?? false, matchCells, swapCells);
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.HardBrickInfo, c => c == p);
			}
			var dialog = environment.CreateTutorialDialog(TutorialType.HardBrickInfo);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.HardBrickInfo);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog,
				c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.HardBrickInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.HardBrickInfo);
			dialog.Close();
		}

		/// <summary>
		/// Hard brick swipe. It waits for templates, shows the instruction, waits for a swap
		/// matching hard bricks that hold marbles or bombs, completes the dialog, waits for a swap
		/// that clears the templates, and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialHardBrickMatch(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.HardBrickMatch);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var hardBrickTemplates = environment.TutorialTemplates.HardBrickSwipeTemplates();
			yield return environment.Wait(hardBrickTemplates, TutorialType.HardBrickMatch);
			var dialog = environment.CreateTutorialDialog(TutorialType.HardBrickMatch);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.HardBrick.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.HardBrickMatch,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets= () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// && short-circuits: Item.kind is read only when IsHardBrick is true and Item is
			// non-null.
			yield return environment.WaitForSwap(TutorialType.HardBrickMatch, swapCells, 
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).IsHardBrick && environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind.IsMarbleOrBomb(),
					matchCells)
				);
			// Completion happens between the two swaps. The dialog is closed only after the
			// second.
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.HardBrickMatch);
			yield return environment.WaitForSwap(TutorialType.HardBrickMatch, () => !hardBrickTemplates.TemplatesNotExists());
			yield return null;
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.HardBrickMatch);
		}

		/// <summary>
		/// Hard quad slices. It waits for a bonus to slide down and for templates, shows the
		/// instruction, waits for a swap that clears the templates, and points at the hard bricks
		/// goal.
		/// </summary>
		static IEnumerator<object> TutorialHardQuadSlices(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.HardQuadSlices);
			// The fully null-safe chain with ?? false turns a missing cell or item into false.
			yield return environment.WaitForSlideDown(TutorialType.HardQuadSlices,  c => environment.GetCellSafely(c)?.Item?.IsBonus ?? false);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var hardQuadSlices = environment.TutorialTemplates.HardQuadSliceTemplates();
			yield return environment.Wait(hardQuadSlices, TutorialType.HardQuadSlices);
			var dialog = environment.CreateTutorialDialog(TutorialType.HardQuadSlices);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.HardQuadSlices.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.HardQuadSlices,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				})
			;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.HardQuadSlices);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.HardQuadSlices, () => !hardQuadSlices.TemplatesNotExists());
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// Fetches GoalType.HardBricks; goal is null, so the block always runs.
				goal = goal ?? environment.GetGoal(GoalType.HardBricks);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.HardQuadSlices);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.HardQuadSlices.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.HardQuadSlices,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.HardQuadSlices);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.HardQuadSlices);
		}

		/// <summary>
		/// Hard trash script. It shows the instruction, waits for a swap matching hard trash, waits
		/// for a match at each matched cell, completes, waits for a swap that clears the templates,
		/// and points at the hard trash goal.
		/// </summary>
		static IEnumerator<object> TutorialHardTrash(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.HardTrash);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var hardTrashTemplates = environment.TutorialTemplates.HardTrashTemplates();
			yield return environment.Wait(hardTrashTemplates, TutorialType.HardTrash);
			var dialog = environment.CreateTutorialDialog(TutorialType.HardTrash);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.HardTrash.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.HardTrash,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.WaitForSwap(TutorialType.HardTrash, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).IsHardTrash,
					matchCells)
				);
			// Sequential per-cell waits, run while the instruction dialog is still shown.
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.HardTrash, c => c == p);
			}
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.HardTrash);
			// The dialog closes only after this second swap.
			yield return environment.WaitForSwap(TutorialType.HardTrash, () => !hardTrashTemplates.TemplatesNotExists());
			dialog.Close();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.HardTrash);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.HardTrash);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.HardTrash.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.HardTrash,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.HardTrash);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.HardTrash);
		}

		/// <summary>
		/// Hooded quad slices. It waits for a quad-slice item and templates, shows the instruction,
		/// waits for a swap that clears the templates, and points at the hoods goal.
		/// </summary>
		static IEnumerator<object> TutorialHoodedQuadSlices(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.HoodedQuadSlices);
			yield return environment.WaitForSlideDown(TutorialType.HoodedQuadSlices,  c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind == ItemKind.QuadSlices);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var hoodedQuadSlices = environment.TutorialTemplates.HoodedQuadSliceTemplates();
			yield return environment.Wait(hoodedQuadSlices, TutorialType.HoodedQuadSlices);
			var dialog = environment.CreateTutorialDialog(TutorialType.HoodedQuadSlices);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.HoodedQuadSlices.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.HoodedQuadSlices,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				});
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.HoodedQuadSlices);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.HoodedQuadSlices, () => !hoodedQuadSlices.TemplatesNotExists());
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// GoalType.Hoods is fetched on the first pass, since goal starts null.
				goal = goal ?? environment.GetGoal(GoalType.Hoods);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.HoodedQuadSlices);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.HoodedQuadSlices.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.HoodedQuadSlices,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.HoodedQuadSlices);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.HoodedQuadSlices);
		}

		/// <summary>
		/// Waits for templates, shows the TutorialKeys text over matched cells, waits for a swap
		/// that clears the templates, and then waits for a plague, walker or tribrick content to
		/// break before completing.
		/// </summary>
		static IEnumerator<object> TutorialInfinityMarbleDamagerAction(ITutorialsEnvironment environment)
		{		
			environment.WaitForParentSceneBecomeActive(TutorialType.InfinityMarbleDamagerAction);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var infinityMarbleDamagerTemplates = environment.TutorialTemplates.InfinityMarbleDamagerTemplates();
			yield return environment.Wait(infinityMarbleDamagerTemplates, TutorialType.InfinityMarbleDamagerAction);
			var dialog = environment.CreateTutorialDialog(TutorialType.InfinityMarbleDamagerAction);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.InfinityMarbleDamagerAction);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				// matchCells is never filled in this script, so the layout and highlight lambdas
				// read an empty list.
				environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog);
			}, TutorialType.InfinityMarbleDamagerAction,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.WaitForSwap(TutorialType.InfinityMarbleDamagerAction, () => !infinityMarbleDamagerTemplates.TemplatesNotExists());
			yield return null;
			// The is tests are false for null content, so an empty cell never satisfies this break
			// wait.
			yield return environment.WaitForBreak(TutorialType.InfinityMarbleDamagerAction, c => {
				var content = environment.GetCell(c).Content;
				return (content is PlagueType) || (content is WalkerType) || (content is TribrickType);
			});
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.InfinityMarbleDamagerAction);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.InfinityMarbleDamagerAction);
		}

		/// <summary>
		/// Waits until the bonus goal's Value is above zero, records matching cells with no
		/// content, waits for a match among them, shows the text, then explains the bonus goal and,
		/// if present and incomplete, the content goal.
		/// </summary>
		static IEnumerator<object> TutorialInfinityMarbleDamagerInfo(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			var bonusGoal = environment.GetGoal(GoalType.InfinityMarbleDamagerModeBonuses);
			var goalGoal = environment.GetGoal(GoalType.Content);
			environment.WaitForParentSceneBecomeActive(TutorialType.InfinityMarbleDamagerInfo);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// Reads bonusGoal.Value without a null test, so the level must have this goal. For
			// example, a Value of 0 keeps waiting and 1 resumes.
			yield return environment.Wait(() => bonusGoal.Value > 0, TutorialType.InfinityMarbleDamagerInfo);
			// Keeps cells with no Content that report IsMatch.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Content == null && environment.GetCell(c).IsMatch(), matchCells);
			// Resumes on a match at any position contained in matchCells.
			yield return environment.WaitForMatch(TutorialType.InfinityMarbleDamagerInfo, e => matchCells.Contains(e));
			var dialog = environment.CreateTutorialDialog(TutorialType.InfinityMarbleDamagerInfo);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.InfinityMarbleDamagerInfo);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, delegate(IntVector2 c) {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			},  TutorialType.InfinityMarbleDamagerInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// The completion wait follows a match at any cell reporting IsMatch, so the dialog
			// stays up through that match.
			yield return environment.WaitForMatch(TutorialType.InfinityMarbleDamagerInfo, c => environment.GetCell(c).IsMatch());
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.InfinityMarbleDamagerInfo);
			dialog.Close();
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.InfinityMarbleDamagerModeBonuses);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.InfinityMarbleDamagerInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Infinity.Goal");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.InfinityMarbleDamagerInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.InfinityMarbleDamagerInfo);
				dialog2.Close();
			}
			// A null goalGoal yields false and skips; otherwise goal is replaced by the content
			// goal for this second step.
			if (!goalGoal?.IsComplete ?? false) { 
				goal = goalGoal; 
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.InfinityMarbleDamagerInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Infinity.GoalContent");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.InfinityMarbleDamagerInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.InfinityMarbleDamagerInfo);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.InfinityMarbleDamagerInfo);
		}
		/// <summary>
		/// Infinity slices. It waits for a quad-slice item and templates, shows the instruction,
		/// waits for a swap that clears the templates, and points at the infinity bonuses goal.
		/// </summary>
		static IEnumerator<object> TutorialInfinitySlices(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.InfinitySlices);
			yield return environment.WaitForSlideDown(TutorialType.InfinitySlices,  c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind == ItemKind.QuadSlices);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var infinitySlices = environment.TutorialTemplates.InfinitySlicesTemplates();
			yield return environment.Wait(infinitySlices, TutorialType.InfinitySlices);
			var dialog = environment.CreateTutorialDialog(TutorialType.InfinitySlices);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.InfinitySlices.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.InfinitySlices,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.InfinitySlices);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.InfinitySlices, () => !infinitySlices.TemplatesNotExists());
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// The same bonus goal type as the infinity info script, fetched once goal proves
				// null.
				goal = goal ?? environment.GetGoal(GoalType.InfinityMarbleDamagerModeBonuses);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.InfinitySlices);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.InfinitySlices.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.InfinitySlices,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.InfinitySlices);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.InfinitySlices);
		}
		/// <summary>
		/// Finds kite cells at a cell, starts the timer, waits for a match at each, shows the text
		/// anchored to the second cell, then breaks the timer and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialKiteBonusActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.KiteActivate);
			var matchCells = new List<IntVector2>();
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.Kite, matchCells);
			var swapCells = new List<IntVector2>();
			// matchCells[1] is read here and in the layout, so the search must find at least two
			// kite cells.
			swapCells.Add(new IntVector2(matchCells[1].X, matchCells[1].Y));
			// Started before the per-cell waits here, while the cross and shovel scripts start it
			// after them.
			environment.StartExplosionTimer(matchCells);
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.KiteActivate,
					c => c == p);
			}
			var dialog = environment.CreateTutorialDialog(TutorialType.KiteActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.KiteActivate);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog,
				c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog),
				TutorialType.KiteActivate,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View),
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.KiteActivate);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.KiteActivate);

		}
		/// <summary>
		/// Kite make script. It shows and completes an intro, loops until a marble-or-bomb match
		/// keeps all items, highlights it anchored to the second swap cell, waits for a swap that
		/// clears the templates, and points at the kites goal.
		/// </summary>
		static IEnumerator<object> TutorialKiteBonusMake(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.KiteMake);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var bonusTemplates = environment.TutorialTemplates.KiteTemplates();
			yield return environment.Wait(bonusTemplates, TutorialType.KiteMake);
			var dialog = environment.CreateTutorialDialog(TutorialType.KiteMake);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.KiteMake);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.KiteMake,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.KiteMake);
			// The intro dialog closes before the loop; the same dialog object is shown again after
			// it.
			dialog.Close();

			List<IntVector2> swapCells1;
			do {
				yield return environment.Wait(bonusTemplates, TutorialType.KiteMake);
				yield return environment.WaitForSwap(TutorialType.KiteMake, swapCells,
					() => Match3Helper.FindMatchAroundSwapCells(environment,
						c => environment.GetCell(c).Item.kind.IsMarbleOrBomb(),
						matchCells)
					);
				swapCells1 = new List<IntVector2>();
				// A one-element list holding the second swap cell; swapCells must have at least
				// two entries.
				swapCells1.Add(new IntVector2(swapCells[1].X, swapCells[1].Y));
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellDialogLayout(c, swapCells1[0], dialog);
			}, TutorialType.KiteMake,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.KiteMake);
			yield return environment.WaitForSwap(TutorialType.KiteMake, () => !bonusTemplates.TemplatesNotExists());
			environment.BreakExplosionTimerSoft();
			dialog.Close();
			// Moves the closed dialog over the swap cells; the goal step uses dialog2 instead.
			dialog.Position = environment.GetCellsCenterForSwap(swapCells.ToArray());
			dialog.Arrow = environment.GetArrowForSwap(swapCells.ToArray());
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Kites);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.KiteMake);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.KiteMake.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.KiteMake,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.KiteMake);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.KiteMake);
		}
		/// <summary>
		/// Kite swap. It shows the swap text, waits for a swap that clears the templates, clears
		/// the overlay, and waits for a match around bonus items before breaking the timer.
		/// </summary>
		static IEnumerator<object> TutorialKiteBonusSwap(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.KiteSwap);
			var dialog = environment.CreateTutorialDialog(TutorialType.KiteSwap);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.KiteSwap.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var bonusesSwapTemplates = environment.TutorialTemplates.KiteSwapTemplates();
			yield return environment.Wait(bonusesSwapTemplates, TutorialType.KiteSwap);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.KiteSwap,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.KiteSwap);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.KiteSwap, () => !bonusesSwapTemplates.TemplatesNotExists());
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.KiteSwap);
			// The callback replaces the list held in matchCells; earlier lambdas, which capture
			// the variable, would see the new list.
			yield return environment.WaitForMatchAround(TutorialType.KiteSwap, c => environment.GetCell(c).Item.IsBonus, (List<IntVector2> c) => matchCells = c);
			environment.BreakExplosionTimerSoft();
		}
		/// <summary>
		/// Finds lightning bonus cells, waits for a match at the first, starts the timer, shows the
		/// text anchored to the second, and points at the goal for colours, marbles and bombs.
		/// </summary>
		static IEnumerator<object> TutorialLightningBonus(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.LightningBonus);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.LightningBonus,
					matchCells
				);
			// Waits only for the first found cell, then indexes [1] below, so at least two cells
			// are needed.
			yield return environment.WaitForMatch(TutorialType.LightningBonus, c => c == matchCells[0]);
			environment.StartExplosionTimer(matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.LightningBonus);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.LightningBonus);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.LightningBonus,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LightningBonus);
			environment.BreakExplosionTimerSoft();
			dialog.Close();
			if (!goal?.IsComplete ?? true) {
				// Three goal flags are combined by OR into a single mask argument.
				goal = goal ?? environment.GetGoal(GoalType.Colors | GoalType.Marbles | GoalType.Bombs);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.LightningBonus);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.LightningBonus.Goal" + environment.UserData.Configuration.Profile.TextSuffix);
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.LightningBonus,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.LightningBonus);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LightningBonus);
		}

		/// <summary>
		/// Lightning instruction. It loops until a bomb match keeps all items. Each attempt
		/// collects the colours of the matched items and every board cell of those colours that is
		/// not adjacent to a match cell, and the tutorial highlights both sets.
		/// </summary>
		static IEnumerator<object> TutorialLightningBonusActivate(ITutorialsEnvironment environment)
		{

			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.LightningBonusInstruction);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// Declared outside the loop, so colours from rejected attempts remain in the list for
			// later attempts.
			var oColors = new List<Gem>();
			var dropTemplates = environment.TutorialTemplates.LightningTemplates();
			yield return environment.Wait(dropTemplates, TutorialType.LightningBonusInstruction);
			var dialog = environment.CreateTutorialDialog(TutorialType.LightningBonusInstruction);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.LightningBonusInstruction.Explanation" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.LightningBonusInstruction,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LightningBonusInstruction);
			dialog.Close();

			List<IntVector2> others;
			List<IntVector2> swapCells1;
			do {
				yield return environment.Wait(dropTemplates, TutorialType.LightningBonusInstruction);
				yield return environment.WaitForSwap(TutorialType.LightningBonusInstruction, swapCells, () => Match3Helper.FindMatchAroundSwapCells(environment,
						c => environment.GetCell(c).Item.kind == ItemKind.Bomb,
						matchCells));
				//Checking if marbles exist of the same colours as in match
				foreach(var c in matchCells) {
					var ocell = environment.GetCell(c);
					if (ocell.Item != null) {
						// Adds a colour only once, since IndexOf returns -1 when it is absent, and
						// never adds Gem.Multicolor.
						if (oColors.IndexOf(ocell.Item.Gem) == -1 && ocell.Item.Gem != Gem.Multicolor) {
							oColors.Add(ocell.Item.Gem);
						}
					}
				}
				// Search and highlight marbles of the same colours
				others = new List<IntVector2>();
				foreach(var second in environment.Board.Cells) {
					var cell2 = environment.GetCell(second);
					if (cell2.Item != null) {
						// A cell's Gem equals at most one entry, because oColors holds distinct
						// values, so a cell is added at most once per attempt.
						foreach(var o in oColors) {
							if (cell2.Item.Gem == o) {
								bool isNeighbor = false;
								//Check if neighbor
								foreach(var m in matchCells) {
									// Four-neighbour test. For candidate (3,4), match cell (3,5)
									// satisfies m.Y == second.Y + 1, so the candidate counts as a
									// neighbour and is left out.
									if (((m.X == second.X) && (m.Y == (second.Y + 1))) || ((m.X == second.X) && (m.Y == (second.Y - 1))) || ((m.X == second.X + 1) && (m.Y == (second.Y))) || ((m.X == second.X - 1) && (m.Y == (second.Y)))) {
										isNeighbor = true;
									}
								}
								if (isNeighbor == false) {
									others.Add(second);
								}
							}
						}
					}
				}
				// An empty step sits between the board scan and starting the timer.
				yield return null;
				environment.StartExplosionTimer(matchCells);
				swapCells1 = new List<IntVector2>();
				swapCells1.Add(new IntVector2(swapCells[0].X, swapCells[0].Y));
				swapCells1.Add(new IntVector2(swapCells[1].X, swapCells[1].Y));
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));

			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells1.ToArray(), dialog), TutorialType.LightningBonusInstruction,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View).Concat(others.Select(p => environment.GetCell(p).View))
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LightningBonusInstruction);

			// The final swap is awaited with the dialog open; the timer break and close follow.
			yield return environment.WaitForSwap(TutorialType.LightningBonusInstruction, () => !dropTemplates.TemplatesNotExists());
			environment.BreakExplosionTimerSoft();
			yield return null;
			dialog.Close();
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Colors | GoalType.Marbles| GoalType.Bombs );
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.LightningBonusInstruction);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.LightningBonusInstruction.Goal" + environment.UserData.Configuration.Profile.TextSuffix);
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.LightningBonusInstruction,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.LightningBonusInstruction);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LightningBonusInstruction);
		}

		/// <summary>
		/// Finds cross line bonus cells, waits for a match at each, starts the timer, shows the
		/// TutorialKeys text anchored to the second cell, then breaks the timer and clears the
		/// overlay.
		/// </summary>
		static IEnumerator<object> TutorialLineBonusCrossActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.LineBonusCrossActivate);
			var matchCells = new List<IntVector2>();
			// Only LineBonusCross items qualify, unlike the cross hammer script, which also takes
			// vertical and horizontal ones.
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.LineBonusCross, matchCells);
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.LineBonusCrossActivate,
					c => c == p);
			}
			environment.StartExplosionTimer(matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.LineBonusCrossActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.LineBonusCrossActivate);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.LineBonusCrossActivate,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LineBonusCrossActivate);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LineBonusCrossActivate);
		}

		/// <summary>
		/// Finds horizontal line bonus cells, starts the timer at once, shows the text over the
		/// whole board anchored to the second cell, breaks the timer, and points at the combined
		/// goal.
		/// </summary>
		static IEnumerator<object> TutorialLineBonusHorizontal(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.LineBonusHorizontal);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.LineBonusHorizontal,
					matchCells
				);
			// Started right after the synchronous search, with no match wait before it.
			environment.StartExplosionTimer(matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.LineBonusHorizontal);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.LineBonusHorizontal);
			yield return null;
			// The layout is anchored to matchCells[1] while the keyhole frames the whole board.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.LineBonusHorizontal,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LineBonusHorizontal);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// Four flags OR-ed into one mask: Colors, Marbles, CrossHammer and Hammer.
				goal = goal ?? environment.GetGoal(GoalType.Colors | GoalType.Marbles | GoalType.CrossHammer | GoalType.Hammer);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.LineBonusHorizontal);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.LineBonusHorizontal.Goal");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.LineBonusHorizontal,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.LineBonusHorizontal);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LineBonusHorizontal);
		}


		/// <summary>
		/// Waits for the horizontal templates, shows and completes the activation text, then waits
		/// for a swap using the hammer predicate, and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialLineBonusHorizontalActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.LineBonusHorizontalActivate);
			var dialog = environment.CreateTutorialDialog(TutorialType.LineBonusHorizontalActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.LineBonusHorizontalActivate);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var dropTemplates = environment.TutorialTemplates.HorizontalTemplates();
			yield return environment.Wait(dropTemplates, TutorialType.LineBonusHorizontalActivate);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.LineBonusHorizontalActivate,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LineBonusHorizontalActivate);
			dialog.Close();
			// This overload gets null in the third slot and the hammer search lambda in the
			// fourth, unlike the usual three-argument form.
			yield return environment.WaitForSwap(TutorialType.LineBonusHorizontalActivate, swapCells, null, () => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.Hammer,
					matchCells));
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LineBonusHorizontalActivate);
		}

		/// <summary>
		/// Finds line bonus cells of any direction, starts the timer, shows the text anchored to
		/// the second cell, completes, breaks the timer and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialLineBonusTapActivation(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.LineBonusTapActivation);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// Accepts horizontal, vertical and cross line bonuses.
			Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.LineBonusHorizontal ||
						environment.GetCell(c).Item.kind == ItemKind.LineBonusVertical ||
						environment.GetCell(c).Item.kind == ItemKind.LineBonusCross,
					matchCells
				);
			environment.StartExplosionTimer(matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.LineBonusTapActivation);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.LineBonusTapActivation);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.LineBonusTapActivation,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LineBonusTapActivation);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LineBonusTapActivation);
		}

		/// <summary>
		/// Finds vertical line bonus cells, shows the instruction anchored to the first, completes,
		/// and points at the combined goal.
		/// </summary>
		static IEnumerator<object> TutorialLineBonusVertical(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.LineBonusVertical);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.LineBonusVertical, matchCells);
			var swapCells1 = new List<IntVector2>();
			// A one-element list copied from matchCells[0]; the search must find at least one
			// cell.
			swapCells1.Add(new IntVector2(matchCells[0].X, matchCells[0].Y));
			var dialog = environment.CreateTutorialDialog(TutorialType.LineBonusVertical);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.LineBonusVertical.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, swapCells1[0], dialog), TutorialType.LineBonusVertical,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LineBonusVertical);
			dialog.Close();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Colors | GoalType.Marbles | GoalType.CrossHammer | GoalType.Hammer);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.LineBonusVertical);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.LineBonusVertical.Goal");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.LineBonusVertical,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.LineBonusVertical);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LineBonusVertical);
		}

		/// <summary>
		/// Waits for the vertical templates, shows and completes the explanation, then waits for a
		/// swap with the hammer predicate and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialLineBonusVerticalActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.LineBonusVerticalActivate);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var dialog = environment.CreateTutorialDialog(TutorialType.LineBonusVerticalActivate);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.LineBonusVerticalActivate.Explanation" + environment.UserData.Configuration.Profile.TextSuffix);
			var dropTemplates = environment.TutorialTemplates.VerticalTemplates();
			yield return environment.Wait(dropTemplates, TutorialType.LineBonusVerticalActivate);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.LineBonusVerticalActivate,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.LineBonusVerticalActivate);
			dialog.Close();
			// Same argument shape as the horizontal script: swapCells, then null, then the
			// predicate.
			yield return environment.WaitForSwap(TutorialType.LineBonusVerticalActivate, swapCells,
				null,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.Hammer,
					matchCells));
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.LineBonusVerticalActivate);
		}

		/// <summary>
		/// Records cells that hold items, keeps the ones also present in swapCells, and, walking
		/// forward from each kept one, picks the first neighbour whose item is one of the listed
		/// spawner or obstacle types. It then highlights those neighbours and points at the content
		/// goal.
		/// </summary>
		static IEnumerator<object> TutorialMarbleDamagerInfo(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.MarbleDamagerInfo);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// Keeps every cell with a non-null item around the swap.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Item != null, matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.MarbleDamagerInfo);
			var clarification = environment.StringPool.GetString(environment.TutorialKeys.MarbleDamagerInfo);
			dialog.Clarification = clarification;
			var matchCells1 = new List<IntVector2>();
			var swapCells1 = new List<IntVector2>();
			// Iterates over a copy because matchCells.Remove below would otherwise change the list
			// being enumerated.
			var ws = matchCells.ToList();
			foreach(var p in ws) {
				// -1 means the position is not among the swap cells, which sends it to the removal
				// branch.
				var sind = swapCells.IndexOf(p);
				if (sind != -1) {
					var sw = swapCells[sind];
					// Starts at the swap index sind and walks matchCells forward from there.
					for(int i = 0 + sind; i < matchCells.Count; i++) {
						foreach(var s in matchCells.ElementAt(i).Neighbours()) {
							environment.Wait(() => environment.GetCell(s).IsMatch());
							var item = environment.GetCell(s).Item;
							// When a neighbour's item is one of the listed types, the neighbour
							// and its swap cell are recorded as a pair and the neighbour scan for
							// this i stops.
							if (item is BlackstoneSpawnerType || item is GrasshopperSpawnerType || item is RootType || item is DustSpawnerType || item is ChrysalisType || item is SteelBoxingType || item is ReedType || item is CaterpillarType) {
								matchCells1.Add(s);
								swapCells1.Add(sw);
								break;
							}
							// With swapCells [A, A, B] and sind 0, the next entry equals A, so the
							// scan continues. With sind 1 the next is B, so it stops after one
							// neighbour; at the last index it also stops after one.
							if (sind + 1 < swapCells.Count) {
								if (swapCells[1 + sind] != sw) {
									break;
								}
							} else {
								break;
							}
						}
					}
				} else {
					// Drops positions missing from swapCells from the live list; the copy keeps
					// the iteration stable.
					matchCells.Remove(p);
				}
			}
			yield return null;
			// The layout anchors to the recorded swap cells and the highlight shows the recorded
			// neighbours, not matchCells.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells1.ToArray(), dialog),  TutorialType.MarbleDamagerInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells1.Select(p => environment.GetCell(p).View), NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.MarbleDamagerInfo);
			dialog.Close();
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.Content);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.MarbleDamagerInfo);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.MarbleDamagerInfo.Goal");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.MarbleDamagerInfo,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.MarbleDamagerInfo);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.MarbleDamagerInfo);
		}

		/// <summary>
		/// First match-3 lesson. It waits for templates and completes the instruction, optionally
		/// retexts it for a score goal, shows it over matched cells, waits for a swap that clears
		/// the templates, and then explains moves and score goals that exist and are incomplete.
		/// </summary>
		static IEnumerator<object> TutorialMatch3(ITutorialsEnvironment environment)
		{
			// Both as casts may give null; later blocks check for null before use.
			var movesGoal = environment.GetGoal(GoalType.MovesCount) as MovesGoal;
			var scoreGoal = environment.GetGoal(GoalType.Score) as LimitedGoal;
			environment.WaitForParentSceneBecomeActive(TutorialType.Match3Instruction);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var match3Templates = environment.TutorialTemplates.Match3Templates();
			yield return environment.Wait(match3Templates, TutorialType.Match3Instruction);
			var dialog = environment.CreateTutorialDialog(TutorialType.Match3Instruction);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.Match3Instruction);
			// This completion wait comes before any show call for this dialog.
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Match3Instruction);
			dialog.Close();
			yield return null;
			// Only when a score goal exists is the dialog moved, given an arrow, and switched to
			// the goal text.
			if (scoreGoal != null) {
				dialog.Position = environment.GetCellsCenterForSwap(swapCells.ToArray());
				dialog.Arrow = environment.GetArrowForSwap(swapCells.ToArray());
				dialog.Clarification = environment.StringPool.GetString("TutorialText.Match3.Goal" + environment.UserData.Configuration.Profile.TextSuffix);
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog,
				c => {
					// The layout branch matches the earlier one: a score goal anchors to the
					// matched cells, otherwise the vertical board layout is used.
					if (scoreGoal != null) {
						environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog);
					} else {
						environment.UpdateBoardVerticalDialogLayout(c, dialog);
					}
				}, TutorialType.Match3Instruction,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.WaitForSwap(TutorialType.Match3Instruction, () => !match3Templates.TemplatesNotExists());
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Match3Instruction);
			yield return null;
			// The moves dialog is created only when the goal exists and is not complete; neither
			// extra dialog is closed.
			if (movesGoal != null && !movesGoal.IsComplete) {
				var dialog2 = environment.CreateTutorialDialog(TutorialType.Match3Instruction);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Match3.MovesInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Match3Instruction,
					new TutorialHighlight {
						UseKeyhole = true, Widget = movesGoal.Widget
					}
				);
				yield return null;
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Match3Instruction);
			}
			if (scoreGoal != null && !scoreGoal.IsComplete) {
				var dialog2 = environment.CreateTutorialDialog(TutorialType.Match3Instruction);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Match3.ScoreInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Match3Instruction,
					new TutorialHighlight {
						UseKeyhole = true, Widget = scoreGoal.Widget
					}
				);
				yield return null;
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Match3Instruction);
			}
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Match3Instruction);
		}

		/// <summary>
		/// Builds the tutorial lookup. Calling an iterator method only creates its enumerator, so
		/// no script body runs here, and each enumerator is created once per call.
		/// </summary>
		public static Dictionary<TutorialType, IEnumerator<object>> GetTutorials(ITutorialsEnvironment environment)
		{
			// A collection initializer calls Add for each pair, so a repeated TutorialType key
			// would throw ArgumentException.
			return new Dictionary<TutorialType, IEnumerator<object>> {
				{ TutorialType.Match3Instruction, TutorialMatch3(environment) },
				{ TutorialType.Goals, TutorialGoals(environment) },
				{ TutorialType.LineBonusVertical, TutorialLineBonusVertical(environment) },
				{ TutorialType.LineBonusTapActivation, TutorialLineBonusTapActivation(environment) },
				{ TutorialType.LineBonusVerticalActivate, TutorialLineBonusVerticalActivate(environment) },
				{ TutorialType.LineBonusHorizontal, TutorialLineBonusHorizontal(environment) },
				{ TutorialType.LineBonusHorizontalActivate, TutorialLineBonusHorizontalActivate(environment) },
				{ TutorialType.LineBonusCrossActivate, TutorialLineBonusCrossActivate(environment) },
				{ TutorialType.BombBonusTShape, TutorialBombBonusTShape(environment) },
				{ TutorialType.BombBonusSwapActivation, TutorialBombBonusSwapActivation(environment) },
				{ TutorialType.BombBonusTShapeActivate, TutorialBombBonusTShapeActivate(environment) },
				{ TutorialType.BombBonusLShapeInstruction, TutorialBombBonusLShape(environment) },
				{ TutorialType.BombBonusLShapeActivate, TutorialBombBonusLShapeActivate(environment) },
				{ TutorialType.KiteMake, TutorialKiteBonusMake(environment) },
				{ TutorialType.KiteSwap, TutorialKiteBonusSwap(environment) },
				{ TutorialType.KiteMakeAgain, TutorialKiteBonusMakeAgain(environment) },
				{ TutorialType.KiteActivate, TutorialKiteBonusActivate(environment) },
				{ TutorialType.SpawnerUsages, TutorialAboutKite(environment) },
				{ TutorialType.LightningBonus, TutorialLightningBonus(environment) },
				{ TutorialType.LightningBonusInstruction, TutorialLightningBonusActivate(environment) },
				{ TutorialType.ComboBonus, ComboBonus(environment) },
				{ TutorialType.Butter, TutorialButter(environment) },
				{ TutorialType.ButterAgain, TutorialButterAgain(environment) },
				{ TutorialType.Ice, TutorialChains(environment) },
				{ TutorialType.DropGeneric, TutorialDropGeneric(environment) },
				{ TutorialType.Galantine, TutorialGalantine(environment) },
				{ TutorialType.MatchAround, TutorialMatchAround(environment) },
				{ TutorialType.Moves, TutorialMoves(environment) },
				{ TutorialType.BrickSwipe, TutorialBrickSwipe(environment) },
				{ TutorialType.BrickInfo, TutorialBrickInfo(environment) },
				{ TutorialType.ShovelActivate, TutorialShovelActivate(environment) },
				{ TutorialType.ShovelUse, TutorialShovelUse(environment) },
				{ TutorialType.CrossHammerActivate, TutorialCrossHammerActivate(environment) },
				{ TutorialType.CrossHammerUse, TutorialCrossHammerUse(environment) },
				{ TutorialType.SwapperActivate, TutorialSwapperActivate(environment) },
				{ TutorialType.SwapperSelect, TutorialSwapperSelect(environment) },
				{ TutorialType.SwapperUse, TutorialSwapperUse(environment) },
				{ TutorialType.CustomSpawner, TutorialCustomSpawner(environment) },
				{ TutorialType.CrawlerAreaMatch, TutorialCrawlerAreaMatch(environment) },
				{ TutorialType.CrawlerAreaInfo, TutorialCrawlerAreaInfo(environment) },
				{ TutorialType.WalkerMatch, TutorialWalkerMatch(environment) },
				{ TutorialType.WalkerInfo, TutorialWalkerInfo(environment) },
				{ TutorialType.CoverFoldSwipe, TutorialCoverFoldSwipe(environment) },
				{ TutorialType.GravityCap, TutorialGravityCap(environment) },
				{ TutorialType.PlagueMatch, TutorialPlagueMatch(environment) },
				{ TutorialType.PlagueInfo, TutorialPlagueInfo(environment) },
				{ TutorialType.HardBrickMatch, TutorialHardBrickMatch(environment) },
				{ TutorialType.HardBrickInfo, TutorialHardBrickInfo(environment) },
				{ TutorialType.TrashPack, TutorialTrashPack(environment) },
				{ TutorialType.Trash, TutorialTrash(environment) },
				{ TutorialType.Portals, TutorialPortals(environment) },
				{ TutorialType.BubblesInstruction, TutorialBubbles(environment) },
				{ TutorialType.SurpriseBox, TutorialSurpriseBox(environment) },
				{ TutorialType.ColorBrick, TutorialColorBrick(environment) },
				{ TutorialType.InfinityMarbleDamagerAction, TutorialInfinityMarbleDamagerAction(environment) },
				{ TutorialType.InfinityMarbleDamagerInfo, TutorialInfinityMarbleDamagerInfo(environment) },
				{ TutorialType.BubblePack, TutorialBubblePack(environment) },
				{ TutorialType.InfinitySlices, TutorialInfinitySlices(environment) },
				{ TutorialType.HoodedQuadSlices, TutorialHoodedQuadSlices(environment) },
				{ TutorialType.TrashInnateLevelOne, TutorialTrashInnateLevelOne(environment) },
				{ TutorialType.Pad, TutorialPad(environment) },
				{ TutorialType.CoverFoldInfo, TutorialCoverFoldInfo(environment) },
				{ TutorialType.ColorQuadSlices, TutorialColorQuadSlices(environment) },
				{ TutorialType.TrashInnateLevelTwo, TutorialTrashInnateLevelTwo(environment) },
				{ TutorialType.HardQuadSlices, TutorialHardQuadSlices(environment) },
				{ TutorialType.PadPack, TutorialPadPack(environment) },
				{ TutorialType.HardTrash, TutorialHardTrash(environment) },
				{ TutorialType.SyncLinkedBrick, TutorialSyncLinkedBrick(environment) },
				{ TutorialType.MarbleDamagerInfo, TutorialMarbleDamagerInfo(environment) },
				{ TutorialType.PadBoardGoal, TutorialPadBoardGoal(environment) }
			};
		}

		/// <summary>
		/// Match-around script. It loops until a swap matching crawler cells with content keeps all
		/// items, highlights the match, waits for the crawler templates to clear, flashes an
		/// overlay with no keyhole, then highlights the match again with the goal text.
		/// </summary>
		static IEnumerator<object> TutorialMatchAround(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.MatchAround);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// Right-crawler templates drive the initial wait, each attempt, the swap, and the
			// final clear.
			var crtemplates = environment.TutorialTemplates.CrawlerRightTemplates();
			yield return environment.Wait(crtemplates, TutorialType.MatchAround);
			var dialog = environment.CreateTutorialDialog(TutorialType.MatchAround);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.MatchAround.SwapInstruction" + environment.UserData.Configuration.Profile.TextSuffix); 
			yield return null;
			//Walker cannot move, so its position did not update and need to be updated. 
			if (swapCells.Count > 1) {
				// Runs only with at least two swap positions; at this point the list has had no
				// swap yet.
				dialog.Position = environment.GetCellsCenterForSwap(swapCells.ToArray());
				dialog.Arrow = environment.GetArrowForSwap(swapCells.ToArray());
			}
			do {
				yield return environment.Wait(crtemplates, TutorialType.MatchAround);
				// The dialog is shown again on every attempt, after the template wait.
				yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.MatchAround,
					new TutorialHighlight {
						UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
					}
				);
				// WaitForSwap receives swapCells, the search lambda, null, and the template set as
				// extra arguments.
				yield return environment.WaitForSwap(TutorialType.MatchAround, swapCells, () => Match3Helper.FindMatchAroundSwapCells(environment,
						c => environment.GetCell(c).IsCrawlerCell && environment.GetCell(c).Content != null,
						matchCells), null, crtemplates);
				environment.StartExplosionTimer(matchCells);
			} while (matchCells.Any(p => environment.GetCell(p).Item == null));
			yield return environment.CreateAndShowTutorial(dialog,
				c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.MatchAround,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// The text changes after the highlighted step, so completion shows the instruction.
			dialog.Clarification =  environment.StringPool.GetString("TutorialText.MatchAround.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.MatchAround);
			dialog.Close();

			yield return null;
			// Resumes once TemplatesNotExists is true, followed by a step delay.
			yield return environment.Wait(() => crtemplates.TemplatesNotExists());
			yield return environment.TutorialStepDelay;
			// A show call with no dialog whose highlight has neither keyhole nor arrow.
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.MatchAround, new TutorialHighlight { NeedArrow = false, UseKeyhole = false });
			yield return null;
			dialog.Clarification = environment.StringPool.GetString("TutorialText.MatchAround.GoalInstruction");
			yield return environment.CreateAndShowTutorial(dialog, c => {
				environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog);
			}, TutorialType.MatchAround,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				});
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.MatchAround);
			environment.BreakExplosionTimerSoft();
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.MatchAround);
		}




		/// <summary>
		/// Moves lesson. It waits for templates, shows and completes the text, waits for a swap
		/// that clears them, and points at the moves-count goal.
		/// </summary>
		static IEnumerator<object> TutorialMoves(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.Moves);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var movesTemplates = environment.TutorialTemplates.MovesTemplates();
			yield return environment.Wait(movesTemplates, TutorialType.Moves);
			var dialog = environment.CreateTutorialDialog(TutorialType.Moves);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.Moves);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.Moves,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Moves);
			dialog.Close();

			yield return environment.WaitForSwap(TutorialType.Moves, () => !movesTemplates.TemplatesNotExists());
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// Fetches the MovesCount goal on the first pass.
				goal = goal ?? environment.GetGoal(GoalType.MovesCount);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.Moves);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Moves.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Moves,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Moves);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Moves);
		}
		/// <summary>
		/// Pad lesson. It waits for templates, shows the text over the board, waits for a swap that
		/// clears them, then completes, closes and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialPad(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.Pad);
			var dialog = environment.CreateTutorialDialog(TutorialType.Pad);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.Pad);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var paddingTemplates = environment.TutorialTemplates.PadTemplates();
			yield return environment.Wait(paddingTemplates, TutorialType.Pad);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.Pad,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// The swap happens while the dialog is shown; the completion wait follows.
			yield return environment.WaitForSwap(TutorialType.Pad, () => !paddingTemplates.TemplatesNotExists());
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Pad);
			dialog.Close();
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Pad);
		}

		/// <summary>
		/// Finds matching cells with items, waits for a match at each, shows the text over them,
		/// waits for another match, and points at the reach-by-board goal.
		/// </summary>
		static IEnumerator<object> TutorialPadBoardGoal(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.PadBoardGoal);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// The item null check comes before IsMatch, so cells with no item are skipped.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Item !=null && environment.GetCell(c).IsMatch(), matchCells);
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.PadBoardGoal, c => c == p);
			}
			var dialog = environment.CreateTutorialDialog(TutorialType.PadBoardGoal);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.PadBoardGoal);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, delegate(IntVector2 c) {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.PadBoardGoal,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// Resumes on the next match at any cell reporting IsMatch; the first dialog is left
			// open here.
			yield return environment.WaitForMatch(TutorialType.PadBoardGoal, c => environment.GetCell(c).IsMatch());
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.ReachByBoard);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.PadBoardGoal);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.PadBoardGoal.ExplanationBoardGoal" + environment.UserData.Configuration.Profile.TextSuffix);
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.PadBoardGoal,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.PadBoardGoal);
				dialog2.Close();
			}

			yield return environment.CreateAndShowTutorial(null, null, TutorialType.PadBoardGoal);
		}
		/// <summary>
		/// Pad pack. It stops early when the level has no padding goal; otherwise it shows the pack
		/// dialog and, if the goal is incomplete, waits for its text to become visible and points a
		/// dialog at it.
		/// </summary>
		static IEnumerator<object> TutorialPadPack(ITutorialsEnvironment environment)
		{
			var goal = environment.GetGoal(GoalType.Padding);
			// Without this guard, goal.IsComplete below would throw on a level with no padding
			// goal.
			if(goal == null)
			{
				Debug.Write("TutorialPadPack requires Pad Goal on the Level");
				// yield break ends the enumerator with no step yielded.
				yield break;
			}
			yield return environment.ShowPackDialog(TutorialType.PadPack, GoalType.Padding);

			if (!goal.IsComplete) {
				var matchCells = new List<IntVector2>();
				// Resumes once goal.Text.Visible is true.
				yield return environment.Wait(() => goal.Text.Visible);
				yield return null;
				var dialog = environment.CreateTutorialDialog(TutorialType.PadPackDialog);
				dialog.Position = goal.Widget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog.Clarification = environment.StringPool.GetString("TutorialText.PadPack.TutorialMessage");
				yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.PadPackDialog,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.PadPackDialog);
				dialog.Close();
			}
		}
		/// <summary>
		/// Finds plague cells around the swap, shows the text over them, waits for a match, then
		/// waits until the first plague cell has content again before completing.
		/// </summary>
		static IEnumerator<object> TutorialPlagueInfo(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.PlagueInfo);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// GetCellSafely with ?? false treats positions with no cell as not plague.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCellSafely(c)?.IsPlague ?? false, matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.PlagueInfo);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.PlagueInfo);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.PlagueInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View).ToList()
				}
			);
			yield return environment.WaitForMatch(TutorialType.PlagueInfo, c => environment.GetCell(c).IsMatch());
			// matchCells[0] must exist, so at least one plague cell is needed; the wait resumes
			// once its Content is non-null.
			yield return environment.Wait(() => environment.GetCell(matchCells[0]).Content != null);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.PlagueInfo);
			dialog.Close();
		}

		/// <summary>
		/// Plague swipe. It waits for templates, shows the instruction, waits for a swap matching
		/// plague cells with marbles or bombs, completes, waits for a swap that clears the
		/// templates, and clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialPlagueMatch(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.PlagueMatch);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var plagueTemplates = environment.TutorialTemplates.PlagueSwipeTemplates();
			yield return environment.Wait(plagueTemplates, TutorialType.PlagueMatch);
			var dialog = environment.CreateTutorialDialog(TutorialType.PlagueMatch);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Plague.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog,  c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.PlagueMatch,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// The && chain stops before Item.kind when IsPlague is false or Item is null.
			yield return environment.WaitForSwap(TutorialType.PlagueMatch, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).IsPlague && environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind.IsMarbleOrBomb(),
					matchCells)
				);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.PlagueMatch);
			yield return environment.WaitForSwap(TutorialType.PlagueMatch, () => !plagueTemplates.TemplatesNotExists());
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.PlagueMatch);
		}

		/// <summary>
		/// Finds bonus cells that have a teleport source but no teleport target, highlights them,
		/// waits for a match at each, and points at the portal goal.
		/// </summary>
		static IEnumerator<object> TutorialPortals(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.Portals);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			// A cell qualifies only when teleportSource differs from Grid.InvalidPosition and
			// teleportTarget equals it.
			Match3Helper.FindMatchAroundSwapCells(environment, c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.IsBonus && environment.GetCell(c).teleportSource != Grid.InvalidPosition && environment.GetCell(c).teleportTarget == Grid.InvalidPosition, matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.Portals);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.Portals);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, delegate (IntVector2 c) {
				environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog);
			}, TutorialType.Portals,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			// The per-cell match waits run while the dialog is shown; completion follows.
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.Portals, c => c == p);
			}
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Portals);
			dialog.Close();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.FromPortalToPortal);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.Portals);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Portals.Goal");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Portals,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Portals);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Portals);
		}

		/// <summary>
		/// Finds line bonus cells, waits for a match at each, starts the timer, shows the
		/// TutorialKeys text anchored to the second cell, then breaks the timer and clears the
		/// overlay.
		/// </summary>
		static IEnumerator<object> TutorialShovelActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.ShovelActivate);
			var matchCells = new List<IntVector2>();
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCell(c).Item.kind == ItemKind.LineBonusCross || environment.GetCell(c).Item.kind == ItemKind.LineBonusVertical || environment.GetCell(c).Item.kind == ItemKind.LineBonusHorizontal, matchCells);
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.ShovelActivate,
					c => c == p);
			}
			environment.StartExplosionTimer(matchCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.ShovelActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.ShovelActivate);
			yield return null;
			// Needs at least two found cells for matchCells[1].
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[1].X, matchCells[1].Y), dialog), TutorialType.ShovelActivate,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.ShovelActivate);
			dialog.Close();
			environment.BreakExplosionTimerSoft();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.ShovelActivate);
		}

		/// <summary>
		/// Allows free shovel runs and yields the booster dialog with the WindShovel | Shovel mask
		/// and every shovel booster's view.
		/// </summary>
		static IEnumerator<object> TutorialShovelUse(ITutorialsEnvironment environment)
		{
			var shovel = environment.GetBooster<ShovelBooster>();
			shovel.FreeRunsAllowed = true;
			// OfType both filters and casts to ShovelBooster, unlike the Where with is used for
			// the hammer and swap boosters.
			yield return environment.ShowBoosterDialog(TutorialType.ShovelUse, GoalType.WindShovel | GoalType.Shovel, environment.Boosters.List.OfType<ShovelBooster>().Select(b=>b.View).ToArray());

		}

		/// <summary>
		/// Shows the swapper text over the board, waits for a swapper to slide down, completes, and
		/// clears the overlay.
		/// </summary>
		static IEnumerator<object> TutorialSwapperActivate(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.SwapperActivate);
			var dialog = environment.CreateTutorialDialog(TutorialType.SwapperActivate);
			dialog.Clarification = environment.StringPool.GetString(environment.TutorialKeys.SwapperActivate);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.SwapperActivate,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// The slide-down wait happens while the dialog is shown.
			yield return environment.WaitForSlideDown(TutorialType.SwapperActivate, c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind == ItemKind.Swapper);
			yield return null;
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.SwapperActivate);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.SwapperActivate);
		}

		/// <summary>
		/// Swapper select. It waits for templates, shows the text, waits for a swap matching square
		/// bombs, then highlights the swapper items counted by the used-swappers goal, and points
		/// at that goal.
		/// </summary>
		static IEnumerator<object> TutorialSwapperSelect(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.SwapperSelect);
			var dialog = environment.CreateTutorialDialog(TutorialType.SwapperSelect);
			var clarification = environment.StringPool.GetString("TutorialText.SwapperSelect.Explanation" + environment.UserData.Configuration.Profile.TextSuffix);
			dialog.Clarification = clarification;
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var swaps = environment.TutorialTemplates.SwapperTemplates();
			yield return environment.Wait(swaps, TutorialType.SwapperSelect);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, null,
				TutorialType.SwapperSelect,
				new TutorialHighlight {
					UseKeyhole = true, Widget = environment.TutorialBoard.View, NeedArrow = false
				}
			);
			// The template set is passed as the last argument, after null.
			yield return environment.WaitForSwap(TutorialType.SwapperSelect, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind == ItemKind.SquareBomb,
					matchCells),
				null, swaps
				);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.SwapperSelect);
			dialog.Close();

			yield return null;
			// Read through Counter without a null test, so the level must have this goal.
			var goal1 = environment.GetGoal(GoalType.KillUsedSwappers);
			// Where is deferred; the query runs once, in the ToList below, which fixes which
			// swapper views are highlighted.
			var chunks = environment.TutorialBoard.Cells.Where(c => environment.GetCell(c).Item != null && environment.GetCell(c).Item.kind == ItemKind.Swapper && goal1.Counter.IsMatch(c, null));
			var goalWidgets = chunks
				.Select(chunk => goal1.Counter.GetItemView(chunk))
				.ToList();
			// A new dialog replaces the variable; the earlier one was closed above.
			dialog = environment.CreateTutorialDialog(TutorialType.SwapperSelect);
			clarification = environment.StringPool.GetString("TutorialText.SwapperSelect.SwapperExplanation" + environment.UserData.Configuration.Profile.TextSuffix);
			dialog.Clarification = clarification;
			// The highlight lambda returns the fixed goalWidgets list rather than reading the
			// board again.
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, matchCells.ToArray(), dialog), TutorialType.SwapperSelect,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => goalWidgets
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.SwapperSelect);
			dialog.Close();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				goal = goal ?? environment.GetGoal(GoalType.KillUsedSwappers);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.SwapperSelect);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.SwapperSelect.ExplanationGoalUsedSwappers");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.SwapperSelect,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.SwapperSelect);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.SwapperSelect);
		}

		/// <summary>
		/// Allows free swap runs and yields the booster dialog with the WindSwap | Swap mask and
		/// every swap booster's view.
		/// </summary>
		static IEnumerator<object> TutorialSwapperUse(ITutorialsEnvironment environment)
		{
			var swap = environment.GetBooster<SwapBooster>();
			swap.FreeRunsAllowed = true;
			yield return environment.ShowBoosterDialog(TutorialType.SwapperUse, GoalType.WindSwap | GoalType.Swap, environment.Boosters.List.Where(b => b is SwapBooster).Select(b=>b.View).ToArray());
		}



		/// <summary>
		/// Records every cell with a teleport source together with that source, then waits for a
		/// slide-down into a source position and after that for a brick to slide down into one. No
		/// dialog is created.
		/// </summary>
		static IEnumerator<object> TutorialSyncLinkedBrick(ITutorialsEnvironment environment)
		{
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var customCells = new List<IntVector2>();
			var ribbonTeleports = new List<IntVector2>();
			// Both lists grow together, so customCells[i] and ribbonTeleports[i] stay paired.
			foreach(var c in environment.Board.Cells) {
				if (environment.GetCell(c).teleportSource != Grid.InvalidPosition) {
					customCells.Add(c);
					ribbonTeleports.Add(environment.GetCell(c).teleportSource);
				}
			}

			yield return environment.WaitForSlideDown(TutorialType.SyncLinkedBrick, delegate (IntVector2 c) { 
				return ribbonTeleports.Contains(c);
			});
			// The second wait also requires a Brick item; the null-safe chain makes a missing cell
			// or item false.
			yield return environment.WaitForSlideDown(TutorialType.SyncLinkedBrick, delegate (IntVector2 c) { 
				return ribbonTeleports.Contains(c) && environment.GetCellSafely(c)?.Item?.kind == ItemKind.Brick;
			});
		}

		/// <summary>
		/// Trash lesson. It shows the instruction, waits for a swap matching trash cells,
		/// completes, waits for a swap that clears the templates, and points at the trash goal.
		/// </summary>
		static IEnumerator<object> TutorialTrash(ITutorialsEnvironment environment)
		{
			BoardGoal goal = null;
			environment.WaitForParentSceneBecomeActive(TutorialType.Trash);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var trashTemplates = environment.TutorialTemplates.TrashTemplates();
			yield return environment.Wait(trashTemplates, TutorialType.Trash);
			var dialog = environment.CreateTutorialDialog(TutorialType.Trash);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Trash.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.Trash,
				new TutorialHighlight {
					UseKeyhole = true, Widget =  environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.WaitForSwap(TutorialType.Trash, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).IsTrash,
					matchCells)
				);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.Trash);
			yield return environment.WaitForSwap(TutorialType.Trash, () => !trashTemplates.TemplatesNotExists());
			dialog.Close();
			yield return null;
			if (!goal?.IsComplete ?? true) {
				// Fetches GoalType.Trash on the first pass, since goal starts null.
				goal = goal ?? environment.GetGoal(GoalType.Trash);
				yield return environment.TutorialStepDelayRealTime;
				var goalWidget = goal.Widget;
				var dialog2 = environment.CreateTutorialDialog(TutorialType.Trash);
				dialog2.Position = goalWidget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog2.Clarification = environment.StringPool.GetString("TutorialText.Trash.GoalInstruction");
				yield return environment.CreateAndShowTutorial(dialog2, null, TutorialType.Trash,
					new TutorialHighlight {
						UseKeyhole = true, Widget = goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog2, TutorialType.Trash);
				dialog2.Close();
			}
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.Trash);
		}

		/// <summary>
		/// First innate trash lesson. It waits for a trash-holding cell to slide down and for the
		/// curve templates, shows the instruction, waits for a matching swap, completes, waits for
		/// a swap that clears the templates and for a match at each found cell, then closes.
		/// </summary>
		static IEnumerator<object> TutorialTrashInnateLevelOne(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.TrashInnateLevelOne);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var trashCurveTemplates = environment.TutorialTemplates.CrawlerTrashCurve1();
			// The null check on Get(c) comes before HasTrashOrTrashInside is asked.
			yield return environment.WaitForSlideDown(TutorialType.TrashInnateLevelOne,
				c =>
					environment.Get(c) != null &&
					Match3RandomHelpers.HasTrashOrTrashInside(environment.Get(c)));
			yield return environment.Wait(trashCurveTemplates, TutorialType.TrashInnateLevelOne);
			var dialog = environment.CreateTutorialDialog(TutorialType.TrashInnateLevelOne);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Trash.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.TrashInnateLevelOne,
				new TutorialHighlight {
					UseKeyhole = true, Widget =  environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.WaitForSwap(TutorialType.TrashInnateLevelOne, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => Match3RandomHelpers.HasTrashOrTrashInside(environment.Get(c)),
					matchCells)
				);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.TrashInnateLevelOne);
			yield return environment.WaitForSwap(TutorialType.TrashInnateLevelOne, () => !trashCurveTemplates.TemplatesNotExists());
			// These waits follow the second swap, with the dialog still open.
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.TrashInnateLevelOne, c => c == p);
			}
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.TrashInnateLevelOne);
		}

		/// <summary>
		/// Second innate trash lesson, with the same flow as the first but the
		/// CrawlerTrashCurveTrash2 templates and the TrashInnateLevelTwo type.
		/// </summary>
		static IEnumerator<object> TutorialTrashInnateLevelTwo(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.TrashInnateLevelTwo);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var trashCurveTemplates = environment.TutorialTemplates.CrawlerTrashCurveTrash2();
			yield return environment.WaitForSlideDown(TutorialType.TrashInnateLevelTwo,
				c => environment.Get(c) != null &&
				Match3RandomHelpers.HasTrashOrTrashInside(environment.Get(c)));
			yield return environment.Wait(trashCurveTemplates, TutorialType.TrashInnateLevelTwo);
			var dialog = environment.CreateTutorialDialog(TutorialType.TrashInnateLevelTwo);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Trash.Instruction" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellsDialogLayout(c, swapCells.ToArray(), dialog), TutorialType.TrashInnateLevelTwo,
				new TutorialHighlight {
					UseKeyhole = true, Widget =  environment.TutorialBoard.View, NeedArrow = false
				}
			);
			yield return environment.WaitForSwap(TutorialType.TrashInnateLevelTwo, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => Match3RandomHelpers.HasTrashOrTrashInside(environment.Get(c)),
					matchCells)
				);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.TrashInnateLevelTwo);
			yield return environment.WaitForSwap(TutorialType.TrashInnateLevelTwo, () => !trashCurveTemplates.TemplatesNotExists());
			foreach(var p in matchCells) {
				yield return environment.WaitForMatch(TutorialType.TrashInnateLevelTwo, c => c == p);
			}
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.TrashInnateLevelTwo);
		}

		/// <summary>
		/// Trash pack. It stops when the level has no trash goal; otherwise it shows the pack
		/// dialog and, if the goal is incomplete, waits on the plague swipe templates and points a
		/// dialog at the goal.
		/// </summary>
		static IEnumerator<object> TutorialTrashPack(ITutorialsEnvironment environment)
		{
			var goal = environment.GetGoal(GoalType.Trash);
			// Guards the later goal.IsComplete and goal.Widget reads against a level with no trash
			// goal.
			if(goal == null)
			{
				Debug.Write("TutorialTrashPack requires Trash Goal on the Level");
				yield break;
			}
			yield return environment.ShowPackDialog(TutorialType.TrashPack, GoalType.Trash);

			if(!goal.IsComplete) {
				var matchCells = new List<IntVector2>();
				// The wait before the goal dialog uses the plague swipe templates.
				var swipeTemplates = environment.TutorialTemplates.PlagueSwipeTemplates();
				yield return environment.Wait(swipeTemplates, TutorialType.TrashPack);
				yield return null;
				var dialog = environment.CreateTutorialDialog(TutorialType.TrashPackDialog);
				dialog.Position = goal.Widget.CalcPositionInSpaceOf(environment.TutorialDialogFrame);
				dialog.Clarification = environment.StringPool.GetString("TutorialText.TrashPack.TutorialMessage");
				yield return environment.CreateAndShowTutorial(dialog, null, TutorialType.TrashPackDialog,
					new TutorialHighlight {
						UseKeyhole = true, Widget= goal.Widget, NeedArrow = true
					}
				);
				yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.TrashPackDialog);
				dialog.Close();
			}
		}
	}
}
