namespace Robot.Layer4.Common.Match3Tutorials
{
	using System.Linq;
	using System.Collections.Generic;
	using Lime;
	using Match3.Game;
	using Match3.Game.Mechanics;
	using Match3.Game.Tutorial;

	public static partial class Match3TutorialsCollection
	{
		/// <summary>
		/// The kite was shown once already, so this lesson only points at the next swap that
		/// makes one.
		/// </summary>
		static IEnumerator<object> TutorialKiteBonusMakeAgain(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.KiteMakeAgain);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			var bonusTemplates = environment.TutorialTemplates.KiteTemplates();
			yield return environment.Wait(bonusTemplates, TutorialType.KiteMakeAgain);
			yield return environment.WaitForSwap(TutorialType.KiteMakeAgain, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCell(c).Item.kind.IsMarbleOrBomb(),
					matchCells)
				);
			var dialog = environment.CreateTutorialDialog(TutorialType.KiteMakeAgain);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.KiteMakeAgain" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(swapCells[1].X, swapCells[1].Y), dialog), TutorialType.KiteMakeAgain,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.KiteMakeAgain);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.KiteMakeAgain);
		}

		/// <summary>
		/// Points at the walkers on the board; at least one must be there.
		/// </summary>
		static IEnumerator<object> TutorialWalkerInfo(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.WalkerInfo);
			var walkerCells = new List<IntVector2>();
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCellSafely(c)?.Content.IsWalker() ?? false, walkerCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.WalkerInfo);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Walker.Help" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(walkerCells[0].X, walkerCells[0].Y), dialog), TutorialType.WalkerInfo,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => walkerCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.WalkerInfo);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.WalkerInfo);
		}

		/// <summary>
		/// Waits for a swap whose match reaches a walker and explains what the match does to it.
		/// </summary>
		static IEnumerator<object> TutorialWalkerMatch(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.WalkerMatch);
			var matchCells = new List<IntVector2>();
			var swapCells = new List<IntVector2>();
			yield return environment.WaitForSwap(TutorialType.WalkerMatch, swapCells,
				() => Match3Helper.FindMatchAroundSwapCells(environment,
					c => environment.GetCellSafely(c)?.Content.IsWalker() ?? false,
					matchCells)
				);
			var dialog = environment.CreateTutorialDialog(TutorialType.WalkerMatch);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.Walker.Activation" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(matchCells[0].X, matchCells[0].Y), dialog), TutorialType.WalkerMatch,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => matchCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.WalkerMatch);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.WalkerMatch);
		}

		/// <summary>
		/// Points at the surprise boxes on the board; at least one must be there.
		/// </summary>
		static IEnumerator<object> TutorialSurpriseBox(ITutorialsEnvironment environment)
		{
			environment.WaitForParentSceneBecomeActive(TutorialType.SurpriseBox);
			var boxCells = new List<IntVector2>();
			Match3Helper.FindMatchAtCell(environment, c => environment.GetCellSafely(c)?.IsSurpriseBox ?? false, boxCells);
			var dialog = environment.CreateTutorialDialog(TutorialType.SurpriseBox);
			dialog.Clarification = environment.StringPool.GetString("TutorialText.SurpriseBox.Help" + environment.UserData.Configuration.Profile.TextSuffix);
			yield return null;
			yield return environment.CreateAndShowTutorial(dialog, c => environment.UpdateBoardCellDialogLayout(c, new IntVector2(boxCells[0].X, boxCells[0].Y), dialog), TutorialType.SurpriseBox,
				new TutorialHighlight {
					UseKeyhole = true, CustomWidgets = () => boxCells.Select(p => environment.GetCell(p).View)
				}
			);
			yield return environment.ShowCompleteTutorialDialog(dialog, TutorialType.SurpriseBox);
			dialog.Close();
			yield return null;
			yield return environment.CreateAndShowTutorial(null, null, TutorialType.SurpriseBox);
		}
	}
}
