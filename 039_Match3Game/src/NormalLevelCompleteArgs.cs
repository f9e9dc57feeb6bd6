/*
 * Level-complete event data that also carries a list of won special in-game events.
 */
using System.Collections.Generic;
namespace Match3.Game
{
    public class NormalLevelCompleteArgs : LevelCompleteArgs
    {
        public List<SpecialInGameEvent> WonEvents { get; set; }
    }
}
