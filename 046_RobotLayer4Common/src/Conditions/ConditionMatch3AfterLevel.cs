/*
 * Availability condition that is met once the latest passed Match 3 level number reaches
 * LevelNumber. It is re-checked whenever Match3MetaManager raises LevelChanged. Subscribe packs
 * four delegates into a DelegatableNaiveConditionSubscription and starts it: subscribe, check,
 * unsubscribe and skin. The skin delegate pushes the levels still left and the required level
 * number into INumberAcceptor components found among the skinned node's descendants by the
 * configured widget and component ids. It also hands this condition itself to an IObjectAcceptor
 * on the owner node.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.Match3Meta;
using System;
using Yuzu;

namespace Robot.Layer4.Common.Conditions
{
	[TangerineMenuPath("Match3 Meta/")]
	[TangerineTooltip("Условие начинает срабатывать, когда дошли до задачнного уровня в основной последовательности Матч 3 уровней.\n\nThe condition starts to work when we have reached the specified level in the main sequence of Match 3 levels.")]
	public class ConditionMatch3AfterLevel : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder =>
				{
					// The token is stored in holder.Subscription so that the unsubscribe delegate
					// below can release the same subscription.
					Match3MetaManager.Instance.LevelChanged.Subscribe(ref holder.Subscription, null, onChanged);
				},
				(out TimeSpan? leftTime, out int? increment) =>
				{
					increment = null;
					leftTime = null;

					int? lastPassedLevelNumber = Match3MetaManager.Instance.GetLatestPassedLevelPreview()?.LevelNumber;
					int levelNumber = LevelNumber;
					// If no level has been passed, lastPassedLevelNumber is null and the lifted
					// comparison yields false, so the condition stays unmet. With LevelNumber 5, a
					// latest passed level of 5 gives true and a latest passed level of 4 gives
					// false.
					return lastPassedLevelNumber >= levelNumber;
				},
				holder =>
				{
					holder.Subscription.Unsubscribe();
				},
				skinnedNode =>
				{
					// No passed level counts as 0, and the result is clamped at zero. With
					// LevelNumber 10, a latest passed level of 7 gives 3, and a latest passed
					// level of 12 gives 0 rather than -2.
					int levelsLeft = Math.Max(0, LevelNumber - (Match3MetaManager.Instance.GetLatestPassedLevelPreview()?.LevelNumber ?? 0));

					new LimeReferenceHelper<INumberAcceptor>(
						new OnceCitronLifeCycleProvider(skinnedNode),
						LevelsLeftWidgetId,
						ReferenceTargetPathTypeEnum.Descendants,
						false,
						true,
						LevelsLeftComponentId,
						acceptor =>
						{
							acceptor.Number = levelsLeft;
						},
						null);

					new LimeReferenceHelper<INumberAcceptor>(
						new OnceCitronLifeCycleProvider(skinnedNode),
						LevelRequiredWidgetId,
						ReferenceTargetPathTypeEnum.Descendants,
						false,
						true,
						LevelRequiredComponentId,
						acceptor =>
						{
							// LevelNumber is read when the acceptor callback runs, not when the
							// skin delegate starts.
							acceptor.Number = LevelNumber;
						},
						null);

					new LimeReferenceHelper<IObjectAcceptor<ConditionMatch3AfterLevel>>(
						new OnceCitronLifeCycleProvider(skinnedNode),
						null,
						ReferenceTargetPathTypeEnum.Owner,
						false,
						true,
						null,
						acceptor =>
						{
							// The acceptor receives the condition instance itself, so owner-side
							// code can read its configured properties.
							acceptor.Value = this;
						},
						null);
				}).Start();
		}

		private int levelNumber;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("На каком уровне под каким номер условие начнет срабатывать.\n\nAt what level under what number does the condition start to work.")]
		public int LevelNumber
		{
			get => levelNumber;
			[Obsolete("Yuzu Only")]
			set => levelNumber = value;
		}

		/// <summary>
		/// Default widget id that the levels-left lookup searches for among the descendants.
		/// </summary>
		private string levelsLeftWidgetId = "LevelsLeftNumber";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Индефикатор виджита для ValueAcceptor, в который будет передаваться значение через сколько Матч 3 уровней\nсловие начнет срабатывать.\n\nWidget identifier for ValueAcceptor, into which the value will be passed after how many Match 3 levels\nthe condition will start to fire.")]
		public string LevelsLeftWidgetId
		{
			get => levelsLeftWidgetId;
			[Obsolete("Yuzu Only")]
			set => levelsLeftWidgetId = value;
		}

		private string levelsLeftComponentId = "";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Индефикатор компонента для ValueAcceptor, в который будет передаваться значение через сколько Матч 3\nуровней условие начнет срабатывать.\n\nComponent identifier for the ValueAcceptor, into which the value will be passed after how many Match 3\nlevels the condition will start to fire.")]
		public string LevelsLeftComponentId
		{
			get => levelsLeftComponentId;
			[Obsolete("Yuzu Only")]
			set => levelsLeftComponentId = value;
		}

		/// <summary>
		/// Default widget id that the required-level lookup searches for among the descendants.
		/// </summary>
		private string levelRequiredWidgetId = "LevelRequiredNumber";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Индефикатор виджита для ValueAcceptor, в который будет передаваться значение на каком Матч 3 уровне\nусловие начнет срабатывать.\nWidget identifier for ValueAcceptor, into which the value at which Match 3 level will be triggered,\nthe condition will start to work.")]
		public string LevelRequiredWidgetId
		{
			get => levelRequiredWidgetId;
			[Obsolete("Yuzu Only")]
			set => levelRequiredWidgetId = value;
		}

		private string levelRequiredComponentId = "";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Индефикатор компонента для ValueAcceptor, в который будет передаваться значение на каком Матч 3 уровне\nусловие начнет срабатывать.\nComponent identifier for ValueAcceptor, into which the value at which Match 3 level will be triggered,\nthe condition will start to work.")]
		public string LevelRequiredComponentId
		{
			get => levelRequiredComponentId;
			[Obsolete("Yuzu Only")]
			set => levelRequiredComponentId = value;
		}
	}
}
