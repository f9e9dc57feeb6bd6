/*
 * Plain serialized data for one sequence of a cascade event: the conditions under which it is
 * available and its list of stage types, held inside CascadeEventDescription.Sequences.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CascadeEvent
{
	public class CascadeEventSequenceType
	{
		private AvailabilityConditions availabilityConditions;

		/// <summary>
		/// As with the description's list, the getter returns this instance itself, so edits
		/// through Stages alter the sequence.
		/// </summary>
		private List<CascadeEventStageType> stages;

		[YuzuMember]
		[TangerineTooltip("Условия доступности секвенции.\n\nAvailability conditions of the sequence.")]
		public AvailabilityConditions AvailabilityConditions
		{
			get
			{
				return availabilityConditions;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				availabilityConditions = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Описания этапов и их порядка.\n\nDescription of the stages and their order.")]
		public List<CascadeEventStageType> Stages
		{
			get
			{
				return stages;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				stages = value;
			}
		}
	}
}
