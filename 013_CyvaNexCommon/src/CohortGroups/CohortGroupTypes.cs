using Lime;
using System;
using System.Collections.Generic;
using Yuzu;

namespace CyvaNex.Common.CohortGroups
{
	/// <summary>
	/// Хранит описание списка групп когорт, каждая группа имеет уникальный идентификатор.
	/// Переход игрока между когортами осуществляется в рамках каждой группы отдельно.
	/// Stores a description of a list of cohort groups, each group has a unique identifier.
	/// The player's transition between cohorts is carried out within each group separately.
	/// </summary>
	[TangerineTooltip(
@"Хранит описание списка групп когорт, каждая группа имеет уникальный идентификатор.
Переход игрока между когортами осуществляется в рамках каждой группы отдельно.
Stores a description of a list of cohort groups, each group has a unique identifier.
The player's transition between cohorts is carried out within each group separately.")]
	public class CohortGroupTypes : Frame
	{
		/// <summary>
		/// Starts empty, so a frame loaded with no groups yields an empty list, not null.
		/// </summary>
		private List<CohortGroupType> cohortGroups = new List<CohortGroupType>();
		
		[YuzuMember]
		[TangerineTooltip(@"Список групп когорт
List of cohort groups")]
		public List<CohortGroupType> CohortGroups
		{
			get => cohortGroups;
			// Group id uniqueness is stated in the summary but not checked here.
			[Obsolete("Yuzu Only")] set => cohortGroups = value;
		}
	}
}
