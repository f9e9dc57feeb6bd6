namespace Robot.Layer3.Common.Tutorials
{
	using System;
	using System.Collections.Generic;

	using Cyvinix.Core1.Common.Conditions;

	using Yuzu;

	/// <summary>
	/// Тип обучения.
	/// </summary>
	public class TutorialType
	{
		/// <summary>
		/// Set only by the Yuzu deserializer; game code treats every property of this type as
		/// read-only data loaded with the tutorial description.
		/// </summary>
		[YuzuMember]
		public string Id
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: IsHard.
		/// </summary>
		[YuzuMember]
		public bool IsHard
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter:IsSkippable.
		/// </summary>
		[YuzuMember]
		public bool IsSkippable
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: IsAppereanceFailDeclinesPassing.
		/// </summary>
		[YuzuMember]
		public bool IsAppereanceFailDeclinesPassing
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: IsImmediateCompletingAcceptsPassing.
		/// </summary>
		[YuzuMember]
		public bool IsImmediateCompletingAcceptsPassing
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: AppearanceDelaySeconds.
		/// </summary>
		[YuzuMember]
		public float AppearanceDelaySeconds
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: RestrictScopeWidget.
		/// </summary>
		[YuzuMember]
		public string RestrictScopeWidget
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter\Setter: AvailableForClickWidgetIds.
		/// </summary>
		[YuzuMember]
		public List<string> AvailableForClickWidgetIds
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter\Setter: FinishTutorialButtonIds.
		/// </summary>
		[YuzuMember]
		public List<string> FinishTutorialButtonIds
		{
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter:TutorialsToSkip.
		/// </summary>
		[YuzuMember]
		public List<string> TutorialsToSkip
		{
			// Ids of other tutorials, matched against Id, that are skipped when this one applies.
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: AppearanceConditions.
		/// </summary>
		[YuzuMember]
		public AvailabilityConditions AppearanceConditions
		{
			// Decides when the tutorial may show; AppearanceDelaySeconds is the wait applied once
			// it can appear.
			get;

			[Obsolete("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Getter/Setter: CompletionConditions.
		/// </summary>
		[YuzuMember]
		public AvailabilityConditions CompletionConditions
		{
			// Decides when the tutorial counts as finished, alongside presses on the
			// FinishTutorialButtonIds widgets.
			get;

			[Obsolete("Yuzu Only")]
			set;
		}
	}
}
