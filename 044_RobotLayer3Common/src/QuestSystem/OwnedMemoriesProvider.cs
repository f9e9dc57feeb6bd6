/*
 * Supplies a pagination start page by passing on QuestManager's start page index, through an
 * explicit interface method.
 */
using Cyvinix.Core1.Common.Pagination;
using Lime;

namespace Robot.Layer3.Common.QuestSystem
{
	[TangerineTooltip("Возвращает индекс активного дня.\n" +
	                  "\n" +
	                  "Return the index of the active day.")]
	public class OwnedMemoriesProvider : IPaginationStartPageProvider
	{
		int IPaginationStartPageProvider.GetStartPageIndex()
		{
			return QuestManager.Instance.GetStartPageIndex();
		}
	}
}
