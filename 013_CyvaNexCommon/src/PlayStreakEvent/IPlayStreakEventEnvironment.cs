/*
 * Gives the path of the play streak event description.
 */
namespace CyvaNex.Common.PlayStreakEvent
{
	public interface IPlayStreakEventEnvironment
	{
		string GetPlayStreakEventDescriptionPath ();
	}
}
