/*
 * Describes one match-3 tutorial as loaded from data: an id, the matching legacy tutorial enum, an
 * ordered list of phases holding board cell positions, and condition sets for availability and
 * appearance. All members are Yuzu-serialized, and their setters are marked for deserialization
 * only.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Lime;
using Yuzu;
using Match3TutType = Match3.Game.Tutorial.TutorialType;

namespace Robot.Layer3.Common.Match3Tutorials
{
	public class Match3TutorialType
	{
		public class Phase
		{
			/// <summary>
			/// The arrays start empty, so a phase whose data lacks these members yields empty
			/// arrays rather than null.
			/// </summary>
			private IntVector2[] mainMatchPositions = new IntVector2[0];
			private IntVector2[] additionalHighlightCells = new IntVector2[0];
			private IntVector2[] additionalActiveCells = new IntVector2[0];

			[YuzuMember]
			public IntVector2[] MainMatchPositions
			{
				get => mainMatchPositions;
				[Obsolete("Yuzu Only")] set => mainMatchPositions = value;
			}

			[YuzuMember]
			public IntVector2[] AdditionalHighlightCells
			{
				get => additionalHighlightCells;
				[Obsolete("Yuzu Only")] set => additionalHighlightCells = value;
			}

			[YuzuMember]
			public IntVector2[] AdditionalActiveCells
			{
				get => additionalActiveCells;
				[Obsolete("Yuzu Only")] set => additionalActiveCells = value;
			}
		}

		private string id;
		private Match3TutType legacyType;
		private Phase[] phases = new Phase[0];
		private AvailabilityConditions availabilityConditions;
		private AvailabilityConditions appearanceConditions;

		[YuzuMember]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu Only")] set => id = value;
		}

		/// <summary>
		/// Stored under the key LegacyType as the enum name. Enum.Parse throws on a name not in the
		/// enum, and format G writes an undefined value as its number.
		/// </summary>
		[YuzuMember("LegacyType")]
		public string RawLegacyType
		{
			get => LegacyType.ToString("G");
			[Obsolete("Yuzu Only")] set => LegacyType = (Match3TutType)Enum.Parse(typeof(Match3TutType), value);
		}

		public Match3TutType LegacyType
		{
			get => legacyType;
			[Obsolete("Yuzu Only")] set => legacyType = value;
		}

		[YuzuMember]
		public Phase[] Phases
		{
			get => phases;
			[Obsolete("Yuzu Only")] set => phases = value;
		}

		[YuzuMember]
		public AvailabilityConditions AvailabilityConditions
		{
			get => availabilityConditions;
			[Obsolete("Yuzu Only")] set => availabilityConditions = value;
		}

		[YuzuMember]
		public AvailabilityConditions AppearanceConditions
		{
			get => appearanceConditions;
			[Obsolete("Yuzu Only")] set => appearanceConditions = value;
		}
	}
}
