/*
 * Points the play-streak event at the resource path of its description data.
 */
using CyvaNex.Common.PlayStreakEvent;

namespace Robot.Layer4.Common
{
	public class PlayStreakEventEnvironment : CyvaNex.Common.PlayStreakEvent.IPlayStreakEventEnvironment
	{
		string IPlayStreakEventEnvironment.GetPlayStreakEventDescriptionPath()
		{
			return "Group_EventPlayStreak/Master/PlayStreakEventDescription";
		}
	}
}
