/*
 * Read-only host flags for skipping tutorials, test runs and showing the pointer highlight on the
 * board.
 */
namespace Match3.Game.Common.Native
{
	public interface INativeEnvironment
	{
		bool SkipLevelTutorials { get; }
		bool Match3TestWorkingProperlyWithPauseTimer { get; }
		bool Match3TestRunning { get; }
		bool ShowPointerHighlightOnBoard { get; }
	}
}
