/*
 * Describes one cohort in a group as a serialized record: its id and the transitions that lead out
 * of it to other cohorts. GetIdForTangerine lets the editor label the cohort by its id.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CohortGroups
{
	/// <summary>
	/// Хранит описание когорты из группы.
	/// Stores a description of a cohort from a group.
	/// </summary>
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	[TangerineTooltip(
@"Хранит описание когорты из группы.
Stores a description of a cohort from a group.")]
	public class CohortType
	{
		private string cohortId;
		/// <summary>
		/// Starts as an empty list rather than null, so a cohort deserialized without transitions
		/// iterates as having none; the setter can still replace it with any list, including null.
		/// </summary>
		private List<CohortTransition> cohortTransitions = new List<CohortTransition>();
		
		[YuzuMember]
		[TangerineTooltip(@"Идентификатор когорты.

ID of the cohort.")]
		public string CohortId
		{
			get => cohortId;
			[Obsolete("Yuzu Only")] set => cohortId = value;
		}

		[YuzuMember]
		[TangerineTooltip(@"Переходы в другие когорты.

Transitions to other cohorts.")]
		public List<CohortTransition> CohortTransitions
		{
			get => cohortTransitions;
			[Obsolete("Yuzu Only")] set => cohortTransitions = value;
		}

		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(CohortType source)
		{
			// Dereferences source directly, so a null source throws; a cohort with no id shows as
			// null.
			return source.CohortId;
		}
	}
}
