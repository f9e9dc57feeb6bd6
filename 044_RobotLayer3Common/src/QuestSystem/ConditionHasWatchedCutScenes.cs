/*
 * Declares a class with no members, so its instances carry no state or behavior.
 */
namespace Robot.Layer3.Common.QuestSystem
{
	public class ConditionHasWatchedCutScenes
	{
	}
}
