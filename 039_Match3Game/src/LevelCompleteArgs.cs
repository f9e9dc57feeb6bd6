/*
 * Event data describing how a level ended, as separate flags that the shown code does not keep
 * mutually exclusive.
 */
using System;
namespace Match3.Game
{
    public class LevelCompleteArgs : EventArgs
    {
        public bool IsWon { get; set; }
        public bool IsLose { get; set; }
        public bool IsReplay { get; set; }
        public bool IsOneTurnOrHammerLeftToWin { get; set; }
        public bool IsInvested { get; set; }
    }
}
