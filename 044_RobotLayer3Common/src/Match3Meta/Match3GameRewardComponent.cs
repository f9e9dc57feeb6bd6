/*
 * A scene component that shows a match-3 level's reward in the RewardComponents it references.
 * When its owner enters the game it starts fillStateHelper, and when the owner leaves it stops it.
 * FillRewards asks gameProvider for the reward matching SelectType (Common, Additional, Earned or
 * Sum) and passes that reward to every referenced presenter. OnCleanState drops the provider
 * subscription and the provider itself, so FillRewards returns early until a new provider is set.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Robot.Layer3.Common.Match3Game;
using Yuzu;

namespace Robot.Layer3.Common.Match3Meta
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3 Meta/")]
	[TangerineTooltip("Компонент, отображающий награду за текущий матч3 уровень.\n\n"
		+ "Component to display rewards for current Match3 Level.")]
	public partial class Match3GameRewardComponent : CitronComponent<Match3GameRewardComponent>
	{
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип выбора награды за уровень:\n"
			                  + "Common – награды за прохождение, например, 500 батареек и 20 монет;\n"
			                  + "Additional – дополнительные награды, например, награды за сложность;\n"
			                  + "Earned – полученные в течении уровня, сейчас в них заполняются награды за оставшиеся ходы\n"
			                  + "и собранные на уровне батарейки;\n"
			                  + "Sum – все сразу.\n"
			                  + "Level reward selectionType:\n"
			                  + "Common – rewards for completing Match3 level like 500 batteries and 20 coins;\n"
			                  + "Additional – additional reward like rewards for level difficulty;\n"
			                  + "Earned – received during the level, now they are filled with rewards for the remaining moves\n"
			                  + "and collected batteries;\n"
			                  + "Sum – all of them.")]
		public Match3GameProvider.RewardSelectType SelectType
		{
			get { return selectType; }
			[Obsolete("Yuzu Only")]
			set { selectType = value; }
		}

		/// <summary>
		/// The setter syncs values into the existing readonly helper instead of replacing it, so
		/// the helper stays bound to this component.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Референс на RewardComponent.\n\n"+
			"Reference to RewardComponent")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IRewardComponent> RewardPresenterReference
		{
			get { return rewardPresenterReferenceHelper; }
			set { rewardPresenterReferenceHelper.SyncSetWith(value); }
		}


		#region Constructors
		public Match3GameRewardComponent()
		{
			// The helper must exist before CtorPartial runs, since the serialized reference
			// property reads and syncs into it.
			rewardPresenterReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this, "Reward", ReferenceTargetPathTypeEnum.Relative);

			CtorPartial();
		}
		#endregion Constructors

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// The null-conditional plus "== true" treats a missing owner the same as an owner that
			// is not in game.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		private void FillRewards(bool animated)
		{
			// With no provider nothing is shown, and the presenters keep whatever they last
			// received.
			if (gameProvider == null)
				return;

			var rewardType = gameProvider.GetRewardType(SelectType);
			foreach (var rewardPresenter in rewardPresenterReferenceHelper.EnumerateReferencedInstances())
			{
				rewardPresenter.ProvideType(rewardType);
			}
		}

		private void OnCleanState()
		{
			// Unsubscribing before clearing the field keeps the old provider from calling back
			// into this component.
			gameProviderSubscription?.Unsubscribe();
			gameProviderSubscription = null;
			gameProvider = null;
		}

		private FillStateHelper fillStateHelper;

		private Match3GameProvider gameProvider;
		private ISubscription gameProviderSubscription;

		private readonly LimeReferenceHelper<IRewardComponent> rewardPresenterReferenceHelper;

		private Match3GameProvider.RewardSelectType selectType;
	}
}
