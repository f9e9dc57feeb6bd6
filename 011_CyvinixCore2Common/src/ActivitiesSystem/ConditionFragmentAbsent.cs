/*
 * Reverses the fragment-presence condition: CheckFragment succeeds only when it is given a null
 * fragment, so any fragment passed in makes it false.
 */
using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	[TangerineMenuPath("Fragments/")]
	[TangerineTooltip("Нужен для проверки есть ли в активной активити фрагмент нужного типа. Возвращает true если нет.\n" +
					  "\n" +
					  "It is needed to check if there is a fragment of the required type in the active activity\n" +
					  "Returns true if not.")]
	public class ConditionFragmentAbsent : ConditionFragmentPresence
	{
		protected override bool CheckFragment(Fragment fragment)
		{
			return fragment == null;
		}
	}
}
