/*
 * A component that shows the reward a player would lose, for example by leaving the current
 * match-3. Its fill helper runs while the owner node is in the game. When it fills, the component
 * finds a level-consumption owner, first through a context seeker rooted at the owner node and
 * then in the current activity. It then gives that owner's consumption reward type to every
 * referenced reward component. External edits to the reward reference are locked.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Win Streak Event/")]
	[TangerineTooltip("Для отображения награды, которую игрок потеряет, например, в случае выхода из текущего Матч3\nTo display the reward that the player will lose, for example, in case of exiting the current Match3")]
	public partial class WinStreakConsumptionRewardComponent : CitronComponent<WinStreakConsumptionRewardComponent>, IPropertyLocker
	{
		FillStateHelper fillStateHelper;
		readonly LimeReferenceHelper<IRewardComponent> rewardReferenceHelper;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на RewardComponent, для отображения текущей теряемой награды\nLink to RewardComponent to display the current lost reward")]
		public LimeReferenceHelper<IRewardComponent> RewardReference
		{
			get { return rewardReferenceHelper; }
			set { rewardReferenceHelper.SyncSetWith(value); }
		}

		public WinStreakConsumptionRewardComponent()
		{
			// A null path with the Descendants target type makes the helper collect
			// IRewardComponent instances below the owner rather than at a named node.
			rewardReferenceHelper =
				new LimeReferenceHelper<IRewardComponent>(this, null, ReferenceTargetPathTypeEnum.Descendants);
			CtorPartial();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// Comparing with true treats a null Owner the same as an owner that is not in the
			// game, so the helper is stopped.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		void FillState(bool animated)
		{
			// The search starts at the owner node, so an owner placed in an enclosing node context
			// wins over the activity fallback.
			IContextSeeker contextSeeker = new DefaultNodesContextSeeker(Owner);
			WinStreakEventManager.ILevelConsumptionOwner levelConsumptionOwner =
				contextSeeker.FindContext<WinStreakEventManager.ILevelConsumptionOwner>();

			if (levelConsumptionOwner == null)
			{
				ContextSeeker.AnalyzeObject(ActivityManager.Instance.GetActivity(), null, null, out levelConsumptionOwner);
			}

			// If neither lookup finds an owner, the reward components keep whatever type they
			// already show.
			if (levelConsumptionOwner == null)
			{
				return;
			}

			RewardType rewardType = levelConsumptionOwner.GetConsumptionRewardType();

			// All referenced reward components receive the same type; if none are referenced,
			// nothing happens.
			foreach (IRewardComponent table in rewardReferenceHelper.EnumerateReferencedInstances())
			{
				table.ProvideType(rewardType);
			}
		}

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
		void OnStartState()
		{
		}

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
		void OnCleanState()
		{
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Internal callers may always change properties; only external edits are subject to
			// the lock below.
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(RewardReference):
					return true;
			}

			return false;
		}
	}
}
