/*
 * Wraps Match3Compliment so the won compliment always uses the "Won" animation from its "Start"
 * marker, either as a routine to yield on or through the base Show call.
 */
using System.Collections.Generic;
using Lime;

namespace Match3.Game
{
    public class WonCompliment : Match3Compliment
	{
		private const string WonAnimationName = "Won";
		private const string StartMarkerId = "Start";

		public WonCompliment(PlayBoard playBoard, string complimentWidgetPath) : base(playBoard, complimentWidgetPath)
		{
		}

		public IEnumerator<object> ShowRoutine()
		{
			return ShowRoutine(WonAnimationName, StartMarkerId);
		}

		public void Show()
		{
			Show(WonAnimationName, StartMarkerId);
		}
	}
}
