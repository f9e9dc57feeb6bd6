using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.Activities;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Match3Meta;
using Xunit;

public class FrameUpdatesTests
{
	[Fact]
	public void InAStartedLevelTheBoardTakesTheFocusBackInItsFrameUpdate()
	{
		var host = GameRun.Started;
		// The level is started as the game's start in a level (GameStartMode 2) starts it.
		Match3MetaManager.Instance.TryStartNextLevel(Match3Manager.DuplicationType.CompareAll);
		Match3Manager.Instance.ActivateLevel(new Match3StartParameters(new HashSet<Match3PrelevelBoosterType>()));
		var activity = ActivityManager.Instance.ShowActivity<ActivityMatch3>();
		var board = activity.Fragments.OfType<FragmentMatch3Board>().Single();
		// The board takes the focus when it appears.
		Assert.True(GameRun.Until(() => Widget.Focused?.DescendantOf(board) == true));

		// Nothing in the game holds the focus: the board's frame update gives it back to the board.
		Widget.Focused.RevokeFocus();
		host.Frame(1 / 60f);
		Assert.True(Widget.Focused?.DescendantOf(board));
	}
}
