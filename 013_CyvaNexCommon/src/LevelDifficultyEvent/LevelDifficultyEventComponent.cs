/*
 * Forwards the reward type of the current level difficulty to every reward component this
 * component references. OnInGameOwnerChanged starts fillStateHelper while the owner is in the game
 * and stops it otherwise. FillStateInner reads the provider's current meta and looks up the
 * matching item through LevelDifficultyEventManager.Instance. It then calls ProvideType on each
 * referenced IRewardComponent. OnStateClean drops the provider and its subscription.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Level Difficulty/")]
	[TangerineTooltip("Компонент необходим для пробрасывает данные по сложности уровня.\n\n" +
		"The component is required for forwarding data on the complexity of the level.")]
	public partial class LevelDifficultyEventComponent: CyvinixComponent<LevelDifficultyEventComponent>
	{
		private ILevelDifficultyMetaProvider levelDifficultyMetaProvider;
		private ISubscription metaSubscription;

		private readonly LimeReferenceHelper<IRewardComponent> rewardReferenceHelper;
		private FillStateHelper fillStateHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			
			// A null Owner makes the left side null, and null == true is false, so a detached
			// component takes the Stop branch.
			if (this.Owner?.IsInGame() == true)
			{
				this.fillStateHelper.Start();
			}
			else
			{
				this.fillStateHelper.Stop();
			}
		}

		/// <summary>
		/// After this, FillStateInner sees a null meta, because the provider reference is cleared
		/// before the subscription is ended.
		/// </summary>
		private void OnStateClean()
		{
			this.levelDifficultyMetaProvider = null;
			this.metaSubscription?.Unsubscribe();
		}

		private void FillStateInner(bool animated)
		{
			// With no provider set, the meta is null and that null is what GetLevelDifficultyItem
			// receives.
			var levelDifficultyMeta = this.levelDifficultyMetaProvider?.CurrentMeta;
			var levelDifficultyItem = LevelDifficultyEventManager.Instance.GetLevelDifficultyItem(levelDifficultyMeta);
			
			foreach (var rewardComponent in this.rewardReferenceHelper.EnumerateReferencedInstances())
			{
				// The animated flag is not used, and every referenced reward gets the same type.
				rewardComponent.ProvideType(levelDifficultyItem.ApplicableRewardType);
			}
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IRewardComponent> RewardComponentReference
		{
			get { return rewardReferenceHelper; }
			// The value goes to SyncSetWith on the existing helper instead of replacing it, so the
			// field can stay readonly.
			set { rewardReferenceHelper.SyncSetWith(value); }
		}

		public LevelDifficultyEventComponent(): base()
		{
			// The helper is created before CtorPartial runs, so it already exists for anything
			// that call does.
			this.rewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this);

			this.CtorPartial();
		}
	}
}
