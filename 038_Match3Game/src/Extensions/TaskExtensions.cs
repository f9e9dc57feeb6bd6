/*
 * Runs an action now unless a positive delay calls for a queued delayed task.
 */
using Lime;

namespace Match3.Game.Extensions
{
	public static class TaskExtensions
	{
		public static void ScheduleIfNeed(this TaskList taskList, float delay, System.Action action, object tag = null)
		{
			if (delay > 0)
			{
				taskList.Add(Task.Delay(delay, action), tag);
			}
			else
			{
				action();
			}
		}
	}
}
