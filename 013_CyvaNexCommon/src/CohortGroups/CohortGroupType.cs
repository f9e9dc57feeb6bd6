using System;
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CohortGroups
{
	/// <summary>
	/// Хранит описание группы когорт, в одной группе только одна кагорта может быть актвиной за раз.
	/// Stores the description of a group of cohorts, in one group only one cohort can be actin at a time.
	/// </summary>
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	[TangerineTooltip(
@"Хранит описание группы когорт, в одной группе только одна кагорта может быть актвиной за раз.
Stores the description of a group of cohorts, in one group only one cohort can be actin at a time.")]
	public class CohortGroupType
	{
		private string groupId;
		/// <summary>
		/// Starts as an empty list, so a group loaded without cohorts enumerates as empty rather
		/// than null.
		/// </summary>
		private List<CohortType> cohortTypes = new List<CohortType>();
		
		[YuzuMember]
		[TangerineTooltip(@"Идентификатор группы когорт.

Cohort group identifier.")]
		public string GroupId
		{
			get => groupId;
			[Obsolete("Yuzu Only")] set => groupId = value;
		}

		[YuzuMember]
		[TangerineTooltip(@"Когорты в группе.

Cohorts in a group.")]
		public List<CohortType> CohortTypes
		{
			get => cohortTypes;
			// The deserializer may replace the list with null or with a list holding duplicate
			// cohort ids; nothing here rejects either.
			[Obsolete("Yuzu Only")] set => cohortTypes = value;
		}
		
		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(CohortGroupType source)
		{
			return source.GroupId;
		}
	}
}
