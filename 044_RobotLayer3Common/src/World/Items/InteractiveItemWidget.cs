/*
 * Scene item widget that holds a skin id and a progress value, plays the animations matching them,
 * and starts the long-tap customization flow. Setting SkinId or Progress goes through
 * FillStateHelper, whose fill callback compares each value with the last applied one and runs only
 * the animations for what changed; a progress change also rebuilds interaction weights. While in
 * the scene, the widget is registered with InteractiveItemsManager under ActualGroupId. A long tap
 * raises CustomizationRequested; if the manager accepts, WaitCustomization shows a start fragment
 * and raises CustomizationReady once its show animation ends while the pointer is held still.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using JetBrains.Annotations;
using Lime;
using Robot.Layer2.Common;
using Robot.Layer3.Common.World.InteractionScenes;
using Robot.Layer3.Common.World.Items.Customization;
using Yuzu;

namespace Robot.Layer3.Common.World.Items
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Robot/")]
	public class InteractiveItemWidget : StaticItemWidget
	{
		/// <summary>
		/// A long tap fires after one sixth of a second, about 0.167 s.
		/// </summary>
		private const float LongTapDurationSec = 1f / 6f;
		
		private string skinId;
		/// <summary>
		/// Last values pushed to animations; null means nothing is applied yet, so the next fill
		/// replays everything.
		/// </summary>
		private string appliedSkinId;
		
		private int progress;
		private int? appliedProgress;

		private bool isProgressAppliable = true;
		private bool? appliedIsProgressAppliable;
		
		private readonly FillStateHelper fillStateHelper;

		private List<ItemSkin> skins = new List<ItemSkin>();
		/// <summary>
		/// -1 by default, which CheckCustomizationLimitations treats as never customizable.
		/// </summary>
		private int customizableSinceProgress = -1;
		
		public static event Action<InteractiveItemWidget> CustomizationRequested;
		public static event Action<InteractiveItemWidget> CustomizationReady;

		public InteractiveItemWidget()
		{
			fillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				onFillState: FillStateInner,
				onStartState: null,
				onCleanState: CleanStateInner,
				onRestartState: null);

			Gestures.Add(new LongTapGesture(LongTapDurationSec, RequestCustomization));
		}

		public string SkinId
		{
			get => skinId;
			set => fillStateHelper.SetField(ref skinId, value);
		}

		public int Progress
		{
			get => progress;
			set => fillStateHelper.SetField(ref progress, value);
		}
		
		[YuzuMember, TangerineStaticProperty]
		public int CustomizableSinceProgress
		{
			get => customizableSinceProgress;
			[Obsolete("Yuzu Only")]
			set => customizableSinceProgress = value;
		}

		[YuzuMember, TangerineStaticProperty]
		[TangerineDefaultCharset]
		public string GroupId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember]
		public List<ItemSkin> Skins
		{
			get => skins;
			[Obsolete("Yuzu Only")]
			set => skins = value;
		}

		[YuzuMember]
		public bool IsProgressAppliable
		{
			get => isProgressAppliable;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref isProgressAppliable, value);
		}

		/// <summary>
		/// Falls back to the node Id when GroupId is null or empty; this key is used for
		/// registration and for group matching on taps.
		/// </summary>
		public string ActualGroupId => !string.IsNullOrEmpty(GroupId) ? GroupId : Id;

		private static readonly object WaitCustomizationTag = new object();

		public void ScheduleCustomization()
		{
			// The tag lets RequestCustomization ignore further long taps while this wait is
			// pending or running.
			LateTasks.Add(WaitCustomization, WaitCustomizationTag);
		}

		public void StartCustomization()
		{
			TryRunAnimation("On", "Customization");
		}

		public void StopCustomization()
		{
			TryRunAnimation("Off", "Customization");
		}

		public override bool IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external edits are restricted; internal changes are never locked.
			if (!isExternal) return false;

			switch (propertyName)
			{
				case nameof(Interactions):
				case nameof(ReplicasGroupsYuzu):
				case nameof(Skins):
				case nameof(CustomizableSinceProgress):
					return true;
				default:
					return base.IsPropertyLocked(propertyName, isExternal);
			}
		}

		public override bool CheckCustomizationLimitations()
		{
			// True only when a threshold is set and reached: with threshold 3, progress 2 gives
			// false and progress 3 gives true; threshold -1 always gives false.
			return CustomizableSinceProgress >= 0 && !(CustomizableSinceProgress > Progress);
		}

		public override string GetGroupId()
		{
			return ActualGroupId;
		}
		
		protected override void OnAddToRoot()
		{
			base.OnAddToRoot();
			InteractiveItemsManager.Instance.Register(ActualGroupId, this);
			fillStateHelper.Start();
		}

		protected override void OnRemoveFromRoot()
		{
			fillStateHelper.Stop();
			InteractiveItemsManager.Instance.Unregister(ActualGroupId, this);
			base.OnRemoveFromRoot();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			// Animation can change fields such as IsProgressAppliable, so the fill is re-checked
			// after it.
			fillStateHelper.ModelChanged();
		}

		protected override IEnumerable<string> GetSynchronizableAnimationIds()
		{
			foreach (var id in base.GetSynchronizableAnimationIds())
			{
				yield return id;
			}

			// Progress animations are synchronized along with the base ids.
			yield return "Progress";
		}
		
		protected override List<IInteractionData> GetAllInteractions(string characterId, bool withScene)
		{
			var allInteractions = new List<IInteractionData>();
			
			foreach (InteractionBaseData interaction in Interactions)
			{
				// An entry is kept only when its character matches and whether it has a scene
				// equals withScene.
				if (!IsCharacterIdAcceptableForInteraction(interaction, characterId)
				    || !string.IsNullOrEmpty(interaction.GetScene()) != withScene)
				{
					continue;
				}

				AddInteractions(interaction);
			}
			
			foreach (var replicas in ActualReplicasGroup)
			{
				foreach (var interaction in replicas.Replicas)
				{
					if (!IsCharacterIdAcceptableForInteraction(interaction, characterId) ||
					    !string.IsNullOrEmpty(interaction.GetScene()) != withScene)
					{
						continue;
					}

					AddInteractions(interaction);
				}
			}

			void AddInteractions(InteractionBaseData interaction)
			{
				if (interaction is IInteractionProgressData progressData 
					&& !progressData.IsProgressAcceptable(Progress))
				{
					return;
				}
				
				allInteractions.Add(interaction);
			}
			
			return allInteractions;
		}

		private void CleanStateInner()
		{
			appliedProgress = null;
			appliedSkinId = null;
			appliedIsProgressAppliable = null;
			InteractiveItemsManager.Instance.Unregister(Id, this);
		}

		private void FillStateInner(bool animated)
		{
			void FillProgress()
			{
				appliedProgress = Progress;
				appliedIsProgressAppliable = isProgressAppliable;
				if (isProgressAppliable) TryRunAnimation($"{Progress}", "Progress");
			}

			// A progress change also rebuilds weights, since progress-limited interactions may
			// enter or leave the set.
			if (appliedProgress != Progress)
			{
				FillProgress();
				RecalculateWeight();
			}

			// An empty skin defaults to the first listed skin; the field is written directly
			// rather than through the setter.
			if (string.IsNullOrEmpty(skinId) && Skins.Count > 0) skinId = Skins[0].Id;
			if (appliedSkinId != SkinId)
			{
				// The transition animation plays only for animated fills of a visible widget,
				// while the skin pose itself is applied every time.
				if (animated && GloballyVisible) TryRunAnimation("Run", "ChangeSkin");
				TryRunAnimation(SkinId, "Skin");
				appliedSkinId = SkinId;
			}
			
			// Catches toggles of IsProgressAppliable when progress itself did not change.
			if (appliedIsProgressAppliable != isProgressAppliable)
			{
				FillProgress();
			}
		}

		private void RecalculateWeight()
		{
			InteractionWeightByCharacterId.Clear();
			
			foreach (var interaction in Interactions)
			{
				RecalculateWeight(interaction);
			}

			foreach (var interactionsPair in ActualReplicasGroup)
			{
				foreach (var interaction in interactionsPair.Replicas)
				{
					RecalculateWeight(interaction);
				}
			}
		}

		private void RecalculateWeight(IInteractionData interaction)
		{
			if (interaction is IInteractionProgressData progressData 
			    && !progressData.IsProgressAcceptable(Progress))
			{
				return;
			}
			
			var hasScene = !string.IsNullOrEmpty(interaction.GetScene());
			// Weights are summed per (character, has-scene) key, with a null character id pooled
			// under the empty string; for example, two scene interactions of one character with
			// weights 2 and 3 give 5.
			var characterId = interaction.GetCharacterId() ?? "";

			if (InteractionWeightByCharacterId.ContainsKey((characterId, hasScene)))
			{
				InteractionWeightByCharacterId[(characterId, hasScene)] += interaction.GetWeight();
				return;
			}
			
			InteractionWeightByCharacterId[(characterId, hasScene)] = interaction.GetWeight();
		}

		private void RequestCustomization()
		{
			// The tap is ignored while a wait is scheduled, when there are no skins, or when
			// progress is below the threshold.
			if (LateTasks.AnyTagged(WaitCustomizationTag) || Skins.Count <= 0 
			                                              || !CheckCustomizationLimitations()) return; 
			
			CustomizationRequested?.Invoke(this);
		}

		private IEnumerator<object> WaitCustomization()
		{
			// If the pointer was released before the task ran, it ends without showing anything.
			if (!Input.IsMousePressed()) yield break;

			// Squared so it can be compared with SqrLength without a square root; a threshold of
			// 10 becomes 100.
			var dragThreshold = (Game.Input.GetThresholdValue(GameInput.ThresholdType.Normal)).Sqr();
			
			var fragment = FrameStartCustomization.Create();
			fragment.AddToNode(this);
			fragment.Layer = RenderLayers.ItemCustomization;
			// Shown at the StartCustomizationPosition frame if the item has one, otherwise under
			// the pointer.
			fragment.Position = TryFind<Frame>("StartCustomizationPosition", out var startPositionFrame) 
				? startPositionFrame.Position : LocalMousePosition();
			fragment.TryRunShowAnimation();
			
			var mouseInitPosition = Input.MousePosition;
			while (Input.IsMousePressed())
			{
				// Dragging past the threshold cancels the start.
				if ((Input.MousePosition - mouseInitPosition).SqrLength > dragThreshold)
					break;

				// The show animation ending while the pointer is still held completes the hold.
				if (!fragment.IsAnimationRunning())
				{
					CustomizationReady?.Invoke(this);
					break;
				}

				yield return null;
			}

			// The fragment is removed on each exit from the loop: release, drag or readiness.
			fragment.Unlink();
		}
	}
}
