/*
 * Callback raised when quest currency is insufficient for a given quest type.
 */
namespace Robot.Layer3.Common.QuestSystem
{
	public interface IQuestManagerEnvironment
	{
		void OnNotEnoughQuestCurrency(QuestType questType);
	}
}
