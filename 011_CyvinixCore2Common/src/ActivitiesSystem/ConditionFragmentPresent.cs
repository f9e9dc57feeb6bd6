using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Нужен для проверки есть ли в активной активити фрагмент нужного типа.
	/// Возвращает false если нет.\n\n
	/// It is needed to check if there is a fragment of the required type in the active activity.
	/// Returns false if not.
	/// </summary>
	[TangerineMenuPath("Fragments/")]
	[TangerineTooltip("Нужен для проверки есть ли в активной активити фрагмент нужного типа. " +
		"Возвращает false если нет.\n\n" +
		"It is needed to check if there is a fragment of the required type in the active activity\n" +
		"Returns false if not.")]
	public class ConditionFragmentPresent : ConditionFragmentPresence
	{	
		/// <summary>
		/// Passes only when a matching front fragment was found; an unset or unresolved
		/// FragmentType always yields false.
		/// </summary>
		protected override bool CheckFragment(Fragment fragment)
		{
			return fragment != null;
		}
	}
}
