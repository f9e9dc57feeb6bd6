/*
 * Grants a configured reward while a scene component is enabled and in the game hierarchy, and
 * records claimed reward ids in shared async storage. InPlaceRewardComponent registers itself as a
 * reward provider and locks itself as a consumer when its state fills, and undoes both when its
 * state is cleaned. Asked for a reward, it returns either AdditionalReward merged with the listed
 * common rewards, or a presenter-only reward when the id is already claimed. ProtectionType
 * decides whether applying records the claim and whether cleaning frees it. Activate creates the
 * instance that these claim operations go through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.CommonRewards;
using Lime;
using Yuzu;
using Log = Cyvinix.Core1.Common.Log;

namespace CyvaNex.Common.InPlaceReward
{
	public class InPlaceRewardManager
	{
		public static InPlaceRewardManager Instance { get; private set; }
		
		private InPlaceRewardManager()
		{
		}

		private void Initialize()
		{
		}

		/// <summary>
		/// This adds the id to the stored set; a duplicate only logs a warning and leaves the set
		/// unchanged.
		/// </summary>
		private void ClaimReward(string rewardId)
		{
			AsyncStorage2<SharedStorage>.Change<Storage>(
				(ref Storage storage) =>
				{
					if (!storage.ClaimedRewardIds.Add(rewardId))
					{
						Log.Instance.Warning($"Try to claim claimed InPlaceReward {rewardId}");
					}
				},
				true);
		}
		
		/// <summary>
		/// This removes the id from the stored set; an absent id only logs a warning.
		/// </summary>
		private void FreeReward(string rewardId)
		{
			AsyncStorage2<SharedStorage>.Change<Storage>(
				(ref Storage storage) =>
				{
					if (!storage.ClaimedRewardIds.Remove(rewardId))
					{
						Log.Instance.Warning($"Try to unclaimed unclaimed InPlaceReward {rewardId}");
					}
				},
				true);
		}

		/// <summary>
		/// This reads the current stored snapshot without changing it.
		/// </summary>
		private bool IsRewardClaimed(string rewardId)
		{
			return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().ClaimedRewardIds.Contains(rewardId);
		}

		public static void Activate()
		{
			// A second activation throws instead of replacing the instance.
			if (Instance != null)
			{
				throw new InvalidOperationException("InPlaceRewardManager already activated");
			}

			Instance = new InPlaceRewardManager();
			Instance.Initialize();
		}

		[TangerineRegisterComponent]
		[TangerineMenuPath("Reward System/")]
		[TangerineTooltip("Когда этот компонент активен и находится в иерархии, то он пытается выдать прописанную в нем награду\nWhen this component is active and is in the hierarchy, then it tries to issue the reward prescribed in it")]
		public class InPlaceRewardComponent : CitronComponent<InPlaceRewardComponent>, IRewardsProvider, IRewardConsumer, IPropertyLocker
		{
			/// <summary>
			/// Each component creates its own id object, and ConsumeReward matches it by Contains,
			/// so a component answers only requests that name it.
			/// </summary>
			private readonly IRewardConsumerId localConsumerId;
			private List<string> commonRewardIds = new List<string>();
			/// <summary>
			/// Drives OnFillState and OnCleanState. It is started from OnBuilt and on entering the
			/// game, stopped on leaving the game, and told of changes in OnAnimated.
			/// </summary>
			private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
			
			/// <summary>
			/// A non-null lock marks that this component is registered as a provider and locked as
			/// a consumer.
			/// </summary>
			private LockHelper.ILock consumerLock;
			private bool enabled;
			private string rewardId;
			private string rewardPresenterPath = "Group_Cutscenes/Assets_Fragments/Scenes/FragmentQuizReward";
			private string claimedRewardPresenterPath = "Group_Cutscenes/Assets_Fragments/Scenes/FragmentClaimReward";
			private LifecycleProtection protectionType;
			/// <summary>
			/// Default priority used for provider registration unless overridden in data.
			/// </summary>
			private int rewardSystemPriority = 10000;
			private RewardType additionalReward;
				
			IRewardConsumerId IRewardConsumer.Id => localConsumerId;

			public InPlaceRewardComponent()
			{
				localConsumerId = new InPlaceRewardComponentConsumerId();
				fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
					true,
					false,
					OnFillState,
					null,
					OnCleanState,
					null);
			}

			protected override void OnBuilt()
			{
				base.OnBuilt();
				
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
			}

			protected override void OnInGameOwnerChanged()
			{
				base.OnInGameOwnerChanged();

				// A null Owner counts as not in game and stops the in-game stage.
				if (Owner?.IsInGame() == true)
				{
					fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
				}
				else
				{
					fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
				}
			}

			protected override void OnAnimated()
			{
				base.OnAnimated();

				fillStateHelper.ModelChanged();
			}

			/// <summary>
			/// For RewardAfterDetach and RewardAlways, the claim is released so the reward can be
			/// granted again after re-attach. RewardOnce keeps its claim. Lock and provider
			/// registration are dropped in every case.
			/// </summary>
			private void OnCleanState()
			{
				if (ProtectionType == LifecycleProtection.RewardAfterDetach ||
					ProtectionType == LifecycleProtection.RewardAlways)
				{
					InPlaceRewardManager.Instance.FreeReward(RewardId);
				}
				
				consumerLock?.Free();
				consumerLock = null;
				RewardsManager.Instance.UnregisterProvider(this);
			}

			private void OnFillState(bool animated)
			{
				// When disabled or out of game, only the consumer lock is released; the provider
				// stays registered until OnCleanState.
				if (!Enabled || Owner?.IsInGame() != true)
				{
					consumerLock?.Free();
					consumerLock = null;
					
					return;
				}
				
				// The null check keeps repeated fills from registering and locking again. The
				// provider is registered here and unregistered when the state is cleaned.
				if (consumerLock == null)
				{
					RewardsManager.Instance.RegisterProvider(this, RewardSystemPriority);
					RewardsManager.Instance.ConsumersRegistry.Lock(this, ref consumerLock);
					RewardsManager.Instance.ForceUpdate(false);
				}
			}

			void IRewardConsumer.OnConsumed(Reward consumedReward)
			{
			}

			/// <summary>
			/// Returns true when a fragment found from Owner by DefaultNodesContextSeeker is this
			/// exact presenter instance, compared by reference.
			/// </summary>
			bool IRewardConsumer.IsPutInPresenter(Fragment presenter)
			{
				if (Owner == null)
				{
					return false;
				}

				return new DefaultNodesContextSeeker(Owner).FindContext<Fragment>(
						fragment => ReferenceEquals(fragment, presenter)) != null;
			}

			/// <summary>
			/// Example: RewardId "a" is already claimed with RewardOnce. A non-empty
			/// ClaimedRewardPresenterPath yields an empty claimed-reward presenter, while an empty
			/// path yields null. RewardAlways skips this branch and always builds the full reward.
			/// </summary>
			Reward IRewardsProvider.ConsumeReward(
				Type rewardConsumerId,
				IEnumerable<IRewardConsumerId> rewardConsumerIds,
				Type activityType)
			{
				if (!rewardConsumerIds.Contains(localConsumerId))
				{
					return null;
				}

				if (InPlaceRewardManager.Instance.IsRewardClaimed(RewardId) && ProtectionType != LifecycleProtection.RewardAlways)
				{
					if (string.IsNullOrEmpty(ClaimedRewardPresenterPath))
					{
						return null;
					}
					
					return new ApplyClaimedRewardImpl(this, new RewardType());
				}
				
				RewardType reward = new RewardType();
				// AdditionalReward is merged first, then each common reward in list order. Ids
				// that FindReward cannot resolve are skipped, so ["x", "unknown"] yields
				// AdditionalReward plus x.
				EntitiesMerging.MergeEntities(reward, AdditionalReward);

				foreach (string commonRewardId in commonRewardIds)
				{
					RewardType commonReward = CommonRewardsManager.Instance.FindReward(commonRewardId);
					
					if (commonReward != null)
					{
						EntitiesMerging.MergeEntities(reward, commonReward);
					}
				}

				return new ApplyRewardImpl(this, reward);
			}

			Reward IRewardsProvider.ConsumeConcurrentReward(
				Type rewardConsumerId,
				IEnumerable<IRewardConsumerId> rewardConsumerIds,
				Type activityType,
				Reward activeReward)
			{
				return null;
			}

			[YuzuMember]
			[TangerineTooltip("Если компонент выключен, то он будет пытаться вручить награду до тех пор, пока его не включат\nIf the component is turned off, then it will try to present the award until it is turned on.")]
			public bool Enabled { get => enabled; [Obsolete("Yuzu Only")] set => SetAnimatedField(ref enabled, value); }

			[YuzuMember]
			[TangerineTooltip("Идентификатор награды, под которым награда от этого InPlaceRewardComponent\nбудет фигурировать в менеджерах, например, будет запомнено ее потребление\nThe identifier of the reward, under which the reward from this InPlaceRewardComponent\nwill appear in managers, for example, its consumption will be remembered")]
			public string RewardId { get => rewardId; [Obsolete("Yuzu Only")] set => rewardId = value; }

			[YuzuMember]
			[TangerineTooltip("Каким образом будет осуществляться защита от повторного вручения:\n- Награда будет автоматически отмечена как непотребленная если компонент\n  выйдет из иерархии корректно, т.е. игрок не закроет игру насильно\n- Награду можно будет получить лишь один раз сколько не повторяй действие,\n  обычно требуется ручная чистка потребленности награды в некоторых случаях\n- Награда будет вручаться при вообще любых повторениях действий\nHow will the protection against re-delivery be carried out:\n- The reward will be automatically marked as not consumed if the component\n  leaves the hierarchy correctly, i.e. the player will not forcefully close the game\n- The reward can be received only once, no matter how many times you repeat the action,\n  usually manual clearing of the reward consumption is required in some cases\n- The reward will be given for any repetition of actions at all")]
			public LifecycleProtection ProtectionType { get => protectionType; [Obsolete("Yuzu Only")] set => protectionType = value; }

			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineTooltip("Награды получаемые от CommonRewardsManager\nCommonRewardsManager awards")]
			public List<string> CommonRewardIds { get => commonRewardIds; [Obsolete("Yuzu Only")] set => commonRewardIds = value; }

			[YuzuMember]
			[TangerineTooltip("Дополнительная локальная награда в рамках этого InPlaceRewardComponent\nAdditional local reward within this InPlaceRewardComponent")]
			public RewardType AdditionalReward { get => additionalReward; [Obsolete("Yuzu Only")] set => additionalReward = value; }

			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineFileProperty("tan")]
			[TangerineTooltip("Путь до сцены, которая будет показывать вручение награды\nThe path to the stage that will show the presentation of the award")]
			public string RewardPresenterPath { get => rewardPresenterPath; [Obsolete("Yuzu Only")] set => rewardPresenterPath = value; }
			
			[YuzuMember]
			[TangerineStaticProperty]
			[TangerineFileProperty("tan")]
			[TangerineTooltip("Путь до сцены, если в менеджере награда уже заявлена, т.е. если в системе есть награда,\nкоторая не потреблена, то будет отображаться этот фрагмент, если же путь пустой,\nто ничего происходить не будет.\nThe path to the stage, if the award has already been declared in the manager,\ni.e. if there is a reward in the system that has not been consumed,\nthen this fragment will be displayed, if the path is empty, then nothing will happen.")]
			public string ClaimedRewardPresenterPath { get => claimedRewardPresenterPath; [Obsolete("Yuzu Only")] set => claimedRewardPresenterPath = value; }
			
			[YuzuMember]
			[TangerineTooltip("Приоритет, с которым эта награда пытается перебить выдачу других наград\nThe priority with which this reward tries to outstrip other rewards")]
			public int RewardSystemPriority { get => rewardSystemPriority; [Obsolete("Yuzu Only")] set => rewardSystemPriority = value; }

			bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
			{
				// Internal edits are never locked. External edits are blocked for four properties,
				// while Enabled, RewardId, ProtectionType and ClaimedRewardPresenterPath stay
				// editable.
				if (!isExternal)
				{
					return false;
				}

				return propertyName == nameof(RewardPresenterPath) ||
					propertyName == nameof(RewardSystemPriority) ||
					propertyName == nameof(AdditionalReward) ||
					propertyName == nameof(CommonRewardIds);
			}
			
			/// <summary>
			/// Used when the reward was already claimed: applying changes no state and only the
			/// claimed presenter is shown.
			/// </summary>
			private class ApplyClaimedRewardImpl : Reward
			{
				private readonly InPlaceRewardComponent component;
				
				public ApplyClaimedRewardImpl(InPlaceRewardComponent component, RewardType rewardType) : base(rewardType)
				{
					this.component = component;
				}

				protected override void OnApplied()
				{
				}

				public override Fragment CreatePresenter()
				{
					// The presenter fragment is loaded synchronously from
					// ClaimedRewardPresenterPath without preloading.
					return AssetsManager.Instance.GetSimpleSync<Fragment>(component.ClaimedRewardPresenterPath, AssetsManager.PreloadAssetsType.None).Value;
				}
			}

			private class ApplyRewardImpl : Reward
			{
				private readonly InPlaceRewardComponent component;
				
				public ApplyRewardImpl(InPlaceRewardComponent component, RewardType rewardType) : base(rewardType)
				{
					this.component = component;
				}

				protected override void OnApplied()
				{
					// Only RewardOnce and RewardAfterDetach record the claim, so RewardAlways is
					// offered again on every request.
					if (component.ProtectionType == LifecycleProtection.RewardOnce ||
						component.ProtectionType == LifecycleProtection.RewardAfterDetach)
					{
						InPlaceRewardManager.Instance.ClaimReward(component.RewardId);
					}
				}

				public override Fragment CreatePresenter()
				{
					// The presenter fragment is loaded synchronously from RewardPresenterPath
					// without preloading.
					return AssetsManager.Instance.GetSimpleSync<Fragment>(component.RewardPresenterPath, AssetsManager.PreloadAssetsType.None).Value;
				}
			}
			
			private class InPlaceRewardComponentConsumerId : IRewardConsumerId
			{
			}
			
			/// <summary>
			/// RewardAfterDetach is the first value, so it is the default when ProtectionType is
			/// not set in data.
			/// </summary>
			public enum LifecycleProtection 
			{
				RewardAfterDetach,
				RewardOnce,
				RewardAlways
			}
		}

		/// <summary>
		/// Persisted set of claimed reward ids shared by all InPlaceRewardComponent instances
		/// through InPlaceRewardManager.
		/// </summary>
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public HashSet<string> ClaimedRewardIds = new HashSet<string>();
			
			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				Storage storage = (Storage)MemberwiseClone();
				// The clone gets its own HashSet, so changes to it do not alter the original's
				// set.
				storage.ClaimedRewardIds = new HashSet<string>(ClaimedRewardIds);
				
				return storage;
			}
		}
	}
}
