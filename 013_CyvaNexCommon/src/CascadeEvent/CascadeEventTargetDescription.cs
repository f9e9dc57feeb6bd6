/*
 * Configures which objects count as targets for a stage and when score may carry from one stage's
 * target to the next. CheckPossibleTarget evaluates the configured conditions against one object,
 * while IsScoreTransferAllowed compares ids. Id therefore serves both as the strategy name and as
 * the key for carrying points.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineTooltip("Стратегия, характеризующая настройки сбора целей текущего этапа.\n\nA strategy that characterizes the settings for collecting goals for the current stage.")]
	public class CascadeEventTargetDescription
	{
		private string id;

		private AvailabilityConditions possibleTargetToAllowedConditions;

		private string targetCollectedPresenterFragmentPathOverride;

		public bool CheckPossibleTarget(object analyzedObject)
		{
			// The object is wrapped in a SimpleContextSeeker so the conditions can find it as
			// their context, and CheckImmediately gives a one-off answer with no subscription.
			// PossibleTargetToAllowedConditions must be set before this is called.
			return PossibleTargetToAllowedConditions.CheckImmediately(new SimpleContextSeeker(analyzedObject));
		}

		public bool IsScoreTransferAllowed(CascadeEventTargetDescription next)
		{
			// This is ordinal, case-sensitive string equality: ids "Blue" and "Blue" allow
			// transfer, "Blue" and "blue" do not, and two null ids count as equal. The next
			// argument must not be null.
			return Id == next.Id;
		}

		[YuzuMember]
		[TangerineTooltip("Имя типа стратегии. Используется для запуска визуала цели и\nпри переносе очков на следующий этап.\n\nThe name of the strategy type. Used to animate the target visual and\nwhen carrying points to the next stage.")]
		public string Id
		{
			get
			{
				return id;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				id = value;
			}
		}

		[YuzuMember]
		[TangerineTooltip("Условия выполнения цели текущего этапа.\nДля матч3 используется ConditionMatch3ContextualItemEquals.\n\nConditions for achieving the goal of the current stage.\nFor match3, ConditionMatch3ContextualItemEquals is used.")]
		public AvailabilityConditions PossibleTargetToAllowedConditions
		{
			get
			{
				return possibleTargetToAllowedConditions;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				possibleTargetToAllowedConditions = value;
			}
		}

		[YuzuMember]
		[TangerineFileProperty(new string[] { "tan", "scene" })]
		[TangerineTooltip("Путь к фрагменту, показываемому внутри Матч3 при сборе целей ивента.\nЕсли не задан - используется из описания ивента.\nPath to the fragment shown inside Match3 when collecting event targets.\nIf not set, path used from the event description.")]
		public string TargetCollectedPresenterFragmentPathOverride
		{
			get
			{
				return targetCollectedPresenterFragmentPathOverride;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				targetCollectedPresenterFragmentPathOverride = value;
			}
		}
	}
}
