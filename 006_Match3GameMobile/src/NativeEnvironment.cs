/*
 * Supplies the mobile build's native-environment flags; with no constructor or initializers, each
 * get-only property always returns false.
 */
#region Using Directives

using Match3.Game.Common.Native;

#endregion

namespace Match3.Game.Mobile
{
    public class NativeEnvironment : INativeEnvironment
    {
        public bool SkipLevelTutorials { get; }
        public bool Match3TestWorkingProperlyWithPauseTimer { get; }
        public bool Match3TestRunning { get; }
        public bool ShowPointerHighlightOnBoard { get; }
    }
}
