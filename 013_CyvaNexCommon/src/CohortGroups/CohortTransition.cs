/*
 * Holds one serialized rule for leaving a cohort: the id of the cohort to move to and the
 * AvailabilityConditions that must hold for the move. Neither field has an initializer, so both
 * stay null unless deserialization or the setters fill them.
 */
using Cyvinix.Core1.Common.Conditions;
using Lime;
using System;
using Yuzu;

namespace CyvaNex.Common.CohortGroups
{
	/// <summary>
	/// Хранит описание перехода в другую кагорту.
	/// 
	/// Stores a description of the transition to another cohort.
	/// </summary>
	[TangerineTooltip(
@"Хранит описание перехода в другую кагорту.

Stores a description of the transition to another cohort.")]
	public class CohortTransition
	{
		private string targetCohortId;
		/// <summary>
		/// Unlike the transitions list in CohortType, no default instance is created here, so code
		/// reading SwitchingConditions has to allow for null.
		/// </summary>
		private AvailabilityConditions switchingConditions;
		
		[YuzuMember]
		[TangerineTooltip(@"Идентификатор когорты в которую нужно перейти.

ID of the cohort to go to.")]
		public string TargetCohortId
		{
			get => targetCohortId;
			[Obsolete("Yuzu Only")] set => targetCohortId = value;
		}

		[YuzuMember]
		[TangerineTooltip(@"Условия для перехода в другую когорту.

Conditions for moving to another cohort.")]
		public AvailabilityConditions SwitchingConditions
		{
			get => switchingConditions;
			[Obsolete("Yuzu Only")] set => switchingConditions = value;
		}
	}
}
