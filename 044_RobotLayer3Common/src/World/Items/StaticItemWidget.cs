/*
 * Represents a static world item that characters can interact with, placed in the scene editor.
 * Once built, it finds its "Bearing" child, sums interaction weights per character and scene flag,
 * and adds a click gesture that raises Tapped. Each change of in-game state recomputes the
 * effective hiding mode, registers or unregisters with ItemsManager, and moves the widget between
 * item hosts. Weighted picks run in the order of GetAllInteractions: the item's own interactions
 * first, then its replica groups, then the shared default group. The Enabled flag drives hit
 * testing and the Enabled animation through the fill-state helper, and the isometric render chain
 * builder reads the padding, height and footing values through the provider interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Animations;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.IsometricSorting;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Lime;
using Yuzu;
using Robot.Layer3.Common.World.InteractionScenes;

namespace Robot.Layer3.Common.World.Items
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Robot/")]
	public class StaticItemWidget :
		CitronBaseFrame,
		IStaticItem,
		IPositionConversionTarget,
		IItemTarget,
		AnimationSyncHelper<StaticItemWidget>.IEntity<StaticItemWidget>,
		IPropertyLocker,
		IsometricTargetRenderChainBuilder.IIsometricTargetProvider
	{
		/// <summary>
		/// Each state is bound to the "True" or "False" entry of the Enabled animation helper
		/// created in the constructor.
		/// </summary>
		private enum EnabledState
		{
			True,
			False
		}

		/// <summary>
		/// Resolved hiding mode. It is Undefined when a Nested widget has no Original or Surrogate
		/// StaticItemWidget above it.
		/// </summary>
		public enum ExternalHidingMode
		{
			Original,
			Surrogate,
			Undefined,
		}

		/// <summary>
		/// Serialized hiding mode. Nested takes the mode of the nearest StaticItemWidget ancestor
		/// that is Original or Surrogate.
		/// </summary>
		public enum HidingMode
		{
			Original,
			Surrogate,
			Nested,
		}

		private const string DefaultNameGroup = "Default";

		/// <summary>
		/// Summed interaction weight per (character id, has scene) key. A null or empty character
		/// id is stored as "", the bucket every character shares. The table is rebuilt only in
		/// OnBuiltPartial.
		/// </summary>
		protected readonly Dictionary<(string CharacterId, bool WithScene), int> InteractionWeightByCharacterId =
			new Dictionary<(string CharacterId, bool WithScene), int>();

		/// <summary>
		/// Set only while the item is in game in Surrogate mode, and freed in OnRemoveFromRoot.
		/// </summary>
		private ItemsManager.LockContext hiddenLock;
		private IItemHost currentItemHost;
		/// <summary>
		/// Child node named "Bearing". When found it replaces this widget as the
		/// position-conversion target.
		/// </summary>
		private Widget bearingWidget;
		private List<ItemInteractions> replicasGroups;
		/// <summary>
		/// Static, so it is shared by all instances and filled on the first ActualReplicasGroup
		/// access. Its only element can be null when the "Default" group is absent.
		/// </summary>
		private static ItemInteractions[] defaultReplicasGroup;

		private readonly IsometricVerticalLayerHelper verticalLayerHelper;
		private FillStateHelper fillStateHelper;
		private HidingMode hiddenMode;
		private List<InteractionBaseData> interactionDatas;
		private int heightAboveFloor;
		private float leftOrthPadding;
		private float rightOrthPadding;
		private Vector2 footingOffset;
		private bool isIntersectionBBoxWidthByWidget = true;
		private bool isEnabled = true;
		private bool isTapable = true;
		private readonly SelectAnimationsHelper<EnabledState> enabledSelectAnimationsHelper;

		public AnimationSyncHelper<StaticItemWidget> AnimationSyncHelper { get; private set; }

		/// <summary>
		/// The write goes through fillStateHelper, which CtorPartial builds with FillStateInner as
		/// its callback.
		/// </summary>
		bool IItemTarget.IsEnabled {
			set => fillStateHelper.SetField(ref isEnabled, value);
		}

		public StaticItemWidget()
		{
			enabledSelectAnimationsHelper = new SelectAnimationsHelper<EnabledState>(this, "Enabled",
				(EnabledState.True, "True"),
				(EnabledState.False, "False"));
			verticalLayerHelper = new IsometricVerticalLayerHelper(this, 15, 20);
			replicasGroups = new List<ItemInteractions>();
			interactionDatas = new List<InteractionBaseData>();
			// Wraps the existing builder so isometric sorting reads this widget through
			// IIsometricTargetProvider.
			RenderChainBuilder = new IsometricTargetRenderChainBuilder(RenderChainBuilder, this);
			// Builds fillStateHelper and AnimationSyncHelper, which OnAnimated and OnAddToRoot use
			// later.
			CtorPartial();
		}

		public IEnumerable<(string id, object value)> TangerineListEnabledAnimationIds()
		{
			return enabledSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string id, object value)> TangerineListEnabledMarkerIds()
		{
			return enabledSelectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}

		public bool DisableSerialize()
		{
			return false;
		}

		/// <summary>
		/// Takes effect only in Original external mode, and only when no animator targets Visible,
		/// so an animated Visible is never overwritten.
		/// </summary>
		public void ProvideHiddenState(bool isVisible)
		{
			if (ExternalHiddenMode != ExternalHidingMode.Original) {
				return;
			}
			if (!Animators.All(animator => animator.TargetPropertyPath != nameof(Visible))) {
				return;
			}
			Visible = isVisible;
		}

		public void OnRegistered(string itemId, int environmentId)
		{
			// Maps the local enum onto the sync helper's enum. The discard arm only catches values
			// outside the declared ones.
			var externalHidingMode = ExternalHiddenMode switch {
				ExternalHidingMode.Original => BaseAnimationSyncHelper.HidingMode.Original,
				ExternalHidingMode.Surrogate => BaseAnimationSyncHelper.HidingMode.Surrogate,
				ExternalHidingMode.Undefined => BaseAnimationSyncHelper.HidingMode.Undefined,
				_ => BaseAnimationSyncHelper.HidingMode.Undefined
			};
			AnimationSyncHelper.OnRegistered(itemId, environmentId, externalHidingMode, GetSynchronizableAnimationIds());
		}

		public void OnUnregistered()
		{
			AnimationSyncHelper.OnUnregistered();
		}

		public override void OnTrigger(string property, object value, double animationTimeCorrection = 0.0)
		{
			base.OnTrigger(property, value, animationTimeCorrection);
			AnimationSyncHelper.OnTrigger();
		}

		/// <summary>
		/// Animation ids passed to AnimationSyncHelper on registration. Subclasses can override
		/// this to sync other ids.
		/// </summary>
		protected virtual IEnumerable<string> GetSynchronizableAnimationIds()
		{
			yield return "Idle";
			yield return "Pick";
		}

		protected virtual void OnAddToRoot()
		{
			ItemsManager.Instance.Register(Id, this);
			// A Surrogate item is added as hidden the moment it registers, and the lock is kept
			// until removal.
			if (ExternalHiddenMode == ExternalHidingMode.Surrogate) {
				ItemsManager.Instance.AddHiddenItem(Id, ref hiddenLock);
			}
			TryRunAnimation("Run", "Idle");
			fillStateHelper.Start();
		}

		protected virtual void OnRemoveFromRoot()
		{
			ItemsManager.Instance.Unregister(Id, this);
			// hiddenLock is null unless the Surrogate branch above ran, so the call is
			// conditional.
			hiddenLock?.Free();
			hiddenLock = null;
			fillStateHelper.Stop();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			// Every animation step reports a model change to the fill-state helper.
			fillStateHelper.ModelChanged(null);
		}

		/// <summary>
		/// Keeps an interaction when its character id is empty or equal to characterId, and when
		/// having a scene matches withScene. With withScene false, only interactions with a null or
		/// empty scene pass.
		/// </summary>
		protected virtual List<IInteractionData> GetAllInteractions(string characterId, bool withScene)
		{
			List<IInteractionData> allInteractions = new List<IInteractionData>();
			foreach (InteractionBaseData interaction in Interactions) {
				if (IsCharacterIdAcceptableForInteraction(interaction, characterId)
					&& string.IsNullOrEmpty(interaction.GetScene()) != withScene) {
					allInteractions.Add(interaction);
				}
			}
			foreach (ItemInteractions replicas in ActualReplicasGroup) {
				foreach (InteractionBaseData interaction in replicas.Replicas) {
					if (IsCharacterIdAcceptableForInteraction(interaction, characterId)
						&& string.IsNullOrEmpty(interaction.GetScene()) != withScene) {
						allInteractions.Add(interaction);
					}
				}
			}
			return allInteractions;
		}

		protected static bool IsCharacterIdAcceptableForInteraction(InteractionBaseData interaction,
			string characterId)
		{
			return string.IsNullOrEmpty(interaction.GetCharacterId()) ||
				interaction.GetCharacterId().Equals(characterId);
		}

		private void FillStateInner(bool animated)
		{
			// The widget takes taps only when it is both enabled and tapable.
			HitTestTarget = isEnabled && isTapable;
			enabledSelectAnimationsHelper.TryRunAnimation(isEnabled ? EnabledState.True : EnabledState.False);
		}

		/// <summary>
		/// Visits the same sources in the same order as GetAllInteractions, but without filtering,
		/// so each key's total covers every interaction for that character and scene flag.
		/// </summary>
		private void RecalculateInteractionWeights()
		{
			InteractionWeightByCharacterId.Clear();
			foreach (var interaction in Interactions) {
				HandleInteraction(interaction);
			}
			foreach (var replicas in ActualReplicasGroup) {
				foreach (var interaction in replicas.Replicas) {
					HandleInteraction(interaction);
				}
			}
		}

		private void HandleInteraction(IInteractionData interaction)
		{
			bool withScene = !string.IsNullOrEmpty(interaction.GetScene());
			string characterId = interaction.GetCharacterId() ?? "";
			var key = (characterId, withScene);
			// A missing key leaves weight at 0, so the first interaction for a key starts a new
			// sum.
			InteractionWeightByCharacterId.TryGetValue(key, out int weight);
			InteractionWeightByCharacterId[key] = weight + interaction.GetWeight();
		}

		private bool IsExists() => Visible && isEnabled;

		/// <summary>
		/// Plays "Pick" on the "Run" animation only for an Original-mode item that is not blocked
		/// and is visible and enabled.
		/// </summary>
		void IStaticItem.Pick()
		{
			if (ExternalHiddenMode != ExternalHidingMode.Original ||
				ItemsManager.Instance.IsBlocked(this) ||
				!IsExists()) {
				return;
			}
			TryRunAnimation("Run", "Pick");
		}

		List<IInteractionData> IStaticItem.GetInteractions(string characterId, bool withScene)
		{
			return GetAllInteractions(characterId, withScene);
		}

		/// <summary>
		/// Adds the shared "" bucket to the character's own bucket. For example, a shared weight of
		/// 3 and a character weight of 2 give 5, and a character with no entry gets 3.
		/// </summary>
		int IStaticItem.GetInteractionWeight(string characterId, bool withScene)
		{
			InteractionWeightByCharacterId.TryGetValue(("", withScene), out int total);
			if (InteractionWeightByCharacterId.TryGetValue((characterId, withScene), out int character)) {
				return total + character;
			}
			return total;
		}

		/// <summary>
		/// Walks the interactions in the same order as GetAllInteractions, subtracting each weight
		/// until the roll falls inside one. For example, with weights 3 and 2 and a roll of 4: 4 is
		/// not below 3, so the roll becomes 1, which is below 2, and the second interaction is
		/// returned. Totals below 1 return null.
		/// </summary>
		IInteractionData IStaticItem.GetRandomInteraction(string characterId, bool withScene)
		{
			int totalWeight = ((IStaticItem)this).GetInteractionWeight(characterId, withScene);
			if (totalWeight < 1) {
				return null;
			}
			int weightRandom = Mathf.RandomInt(0, totalWeight - 1);
			// Re-collects the list so the walk follows the same order and filter that the weights
			// were summed over.
			foreach (var interaction in GetAllInteractions(characterId, withScene)) {
				if (weightRandom < interaction.GetWeight()) {
					return interaction;
				}
				weightRandom -= interaction.GetWeight();
			}
			return null;
		}

		bool IStaticItem.IsAvailable()
		{
			return IsExists() && !ItemsManager.Instance.IsBusy(this);
		}

		Widget IPositionConversionTarget.GetConversionTarget()
		{
			// Falls back to this widget when no Bearing child was found.
			return bearingWidget ?? this;
		}

		void IStaticItem.Block(ref StaticItemsRegistry.BlockContext? blockContext)
		{
			// The registry requires the passed context to be null and fills it with a new
			// BlockContext.
			ItemsManager.Instance.AddBlockedItem(this, ref blockContext);
		}

		void IStaticItem.Reserve(ref StaticItemsRegistry.BlockContext blockContext)
		{
			ItemsManager.Instance.AddReservedItem(this, ref blockContext);
		}

		int IStaticItem.GetInteractionsCount()
		{
			// Counts only the item's own interactions, not those from replica groups.
			return Interactions.Count;
		}

		public virtual string GetGroupId()
		{
			return Id;
		}

		public virtual bool CheckCustomizationLimitations()
		{
			return false;
		}

#pragma warning disable 612

		/// <summary>
		/// Legacy load path. The getter returns null, and DisableSerialize returns false, so the
		/// property is never written. On load, each string is appended to Interactions as an
		/// InteractionReplicaData.
		/// </summary>
		[YuzuMember("ReplicasStorage")]
		[YuzuSerializeIf(nameof(DisableSerialize))]
		[TangerineIgnore]
		[Obsolete]
		public List<string> OldReplicas {
			get => null;
			set {
				foreach (string replica in value) {
					Interactions.Add(new InteractionReplicaData(replica));
				}
			}
		}

		protected IEnumerable<ItemInteractions> ActualReplicasGroup {
			get {
				// The default group is looked up once for all instances. It is appended after this
				// item's own groups only when it exists.
				defaultReplicasGroup ??= new[] { ReplicasStorage.Instance.GetItemInteractionsByGroupName(DefaultNameGroup) };
				return defaultReplicasGroup[0] != null
					? replicasGroups.Concat(defaultReplicasGroup)
					: replicasGroups;
			}
		}

		[YuzuMember("ReplicasStorageV2")]
		public List<InteractionBaseData> Interactions {
			get => interactionDatas;
			[Obsolete("Yuzu Only")] set => interactionDatas = value;
		}

		[YuzuMember("ReplicasGroups")]
		[TangerineIgnore]
		public List<string> ReplicasGroupsYuzu {
			// Saved as group keys. On load SetReplicasGroups resolves the keys again by name.
			get => replicasGroups.Select(replicas => replicas.Key).ToList();
			[Obsolete("Yuzu Only")] set => SetReplicasGroups(value);
		}

		[YuzuMember]
		public HidingMode HiddenMode {
			get => hiddenMode;
			// A change recomputes the resolved mode right away. OnInGameChanged also recomputes
			// it, because the parents may have changed.
			[Obsolete("Yuzu Only")] set {
				if (hiddenMode != value) {
					hiddenMode = value;
					RecalculateExternalHiddenMode();
					NotifyAnimatedPropertyChanged();
				}
			}
		}

		public ExternalHidingMode ExternalHiddenMode { get; private set; }

		[YuzuMember]
		public IsometricVerticalLayerHelper.VerticalLayer VerticalOrderLayer {
			get => verticalLayerHelper.VerticalOrderLayer;
			[Obsolete("Yuzu Only")] set {
				if (verticalLayerHelper.VerticalOrderLayer != value) {
					verticalLayerHelper.VerticalOrderLayer = value;
					NotifyAnimatedPropertyChanged();
				}
			}
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public bool IsVerticalOrderLayerOverriden {
			get => verticalLayerHelper.IsVerticalOrderLayerOverriden;
			[Obsolete("Yuzu Only")] set {
				if (verticalLayerHelper.IsVerticalOrderLayerOverriden != value) {
					verticalLayerHelper.IsVerticalOrderLayerOverriden = value;
					NotifyAnimatedPropertyChanged();
				}
			}
		}

		[YuzuMember]
		public IsometricVerticalLayerHelper.VerticalLayer OverridenVerticalOrderLayer {
			get => verticalLayerHelper.OverridenVerticalOrderLayer;
			[Obsolete("Yuzu Only")] set {
				if (verticalLayerHelper.OverridenVerticalOrderLayer != value) {
					verticalLayerHelper.OverridenVerticalOrderLayer = value;
					NotifyAnimatedPropertyChanged();
				}
			}
		}

		[YuzuMember]
		public int HeightAboveFloor {
			get => heightAboveFloor;
			[Obsolete("Yuzu Only")] set => heightAboveFloor = value;
		}

		[YuzuMember]
		[TangerineValidRange(0, float.MaxValue)]
		public float LeftOrthPadding {
			get => leftOrthPadding;
			[Obsolete("Yuzu Only")] set => leftOrthPadding = value;
		}

		[YuzuMember]
		[TangerineValidRange(0, float.MaxValue)]
		public float RightOrthPadding {
			get => rightOrthPadding;
			[Obsolete("Yuzu Only")] set => rightOrthPadding = value;
		}

		[YuzuMember]
		public Vector2 FootingOffset {
			get => footingOffset;
			[Obsolete("Yuzu Only")] set => footingOffset = value;
		}

		[YuzuMember]
		public bool IsIntersectionBBoxWidthByWidget {
			get => isIntersectionBBoxWidthByWidget;
			[Obsolete("Yuzu Only")] set => isIntersectionBBoxWidthByWidget = value;
		}

		[YuzuMember]
		public bool IsTapable {
			get => isTapable;
			[Obsolete("Yuzu Only")] set {
				if (isTapable != value) {
					isTapable = value;
					NotifyAnimatedPropertyChanged();
				}
			}
		}

		[YuzuMember]
		[TangerineGroup("Enabled animation")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledAnimationIds))]
		[Obsolete("Yuzu Only")]
		public string EnabledAnimationId {
			get => enabledSelectAnimationsHelper.DisplayAnimationId;
			set => enabledSelectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineGroup("Enabled animation")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string EnabledTrueMarkerId {
			get => enabledSelectAnimationsHelper.GetMarkerId(EnabledState.True);
			set => enabledSelectAnimationsHelper.SetMarkerId(EnabledState.True, value);
		}

		[YuzuMember]
		[TangerineGroup("Enabled animation")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListEnabledMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string EnabledFalseMarkerId {
			get => enabledSelectAnimationsHelper.GetMarkerId(EnabledState.False);
			set => enabledSelectAnimationsHelper.SetMarkerId(EnabledState.False, value);
		}

#pragma warning restore 612

		/// <summary>
		/// Static, so one handler receives taps from every item. The click gesture added in
		/// OnBuiltPartial raises it.
		/// </summary>
		public static event Action<StaticItemWidget> Tapped;

		protected override void OnBuilt()
		{
			base.OnBuilt();
			verticalLayerHelper.NotifyOwnerChanged();
			OnBuiltPartial();
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();
			// Runs before OnInGameChangedPartial so OnAddToRoot sees the current resolved mode.
			RecalculateExternalHiddenMode();
			OnInGameChangedPartial();
		}

		private void SetReplicasGroups(IEnumerable<string> value)
		{
			// Replaces the previous list. Names with no group in ReplicasStorage are skipped
			// without error.
			replicasGroups = new List<ItemInteractions>();
			foreach (var name in value) {
				var replicas = ReplicasStorage.Instance.GetItemInteractionsByGroupName(name);
				if (replicas != null) {
					replicasGroups.Add(replicas);
				}
			}
		}

		private void RecalculateExternalHiddenMode()
		{
			switch (HiddenMode) {
				case HidingMode.Original:
					ExternalHiddenMode = ExternalHidingMode.Original;
					break;
				case HidingMode.Surrogate:
					ExternalHiddenMode = ExternalHidingMode.Surrogate;
					break;
				case HidingMode.Nested:
					// The walk starts at this widget, whose mode is Nested, so it passes on. The
					// first ancestor with Original or Surrogate decides, and Nested ancestors are
					// skipped.
					for (var parent = this as Node; parent != null; parent = parent.Parent) {
						if (parent is StaticItemWidget itemWidget) {
							switch (itemWidget.HiddenMode) {
								case HidingMode.Original:
									ExternalHiddenMode = ExternalHidingMode.Original;
									return;
								case HidingMode.Surrogate:
									ExternalHiddenMode = ExternalHidingMode.Surrogate;
									return;
							}
						}
					}
					ExternalHiddenMode = ExternalHidingMode.Undefined;
					break;
			}
		}

		private void CtorPartial()
		{
			// FillStateInner runs as the callback that applies isEnabled and isTapable to hit
			// testing and the Enabled animation.
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
			AnimationSyncHelper = new AnimationSyncHelper<StaticItemWidget>(this, ItemsManager.Instance.AnimationSyncManagerHelper,
				true);
		}

		private void OnBuiltPartial()
		{
			// The predicate rejects StaticItemWidget nodes, so a nested item's Bearing is not
			// matched by name.
			bearingWidget = this.TryFind<Widget>("Bearing", node => !(node is StaticItemWidget));

			// Replicas are reset before the weights are summed, and the weights are not summed
			// again if Interactions changes later.
			ReplicasStorage.Instance.ResetReplicas(this);

			RecalculateInteractionWeights();

			Gestures.Add(new ClickGesture(() => Tapped?.Invoke(this)));
		}

		private void OnInGameChangedPartial()
		{
			// IsInGame picks between registering with ItemsManager and releasing registration, the
			// lock and the fill state.
			if (this.IsInGame()) {
				OnAddToRoot();
			} else {
				OnRemoveFromRoot();
			}

			// The host is resolved from Parent on each change. When it differs, the widget leaves
			// the old host and joins the new one, and null stands for no host.
			var itemHost = ItemHostExtensions.FindItemHostFor(Parent);
			if (currentItemHost != itemHost) {
				currentItemHost?.Remove(this);
				currentItemHost = itemHost;
				currentItemHost?.Add(this);
			}
		}

		bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsSkipByCulling(RenderChain renderChain)
		{
			// Culled when the widget is not globally visible, when its clip method is NoRender, or
			// when it fails the chain's clip-region test.
			return !GloballyVisible || ClipChildren == ClipMethod.NoRender || !ClipRegionTest(renderChain.ClipRegion);
		}

		Widget IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetTargetWidget()
		{
			return this;
		}

		float IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetHeightAboveFloor()
		{
			return HeightAboveFloor;
		}

		float IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetLeftOrthPadding()
		{
			return LeftOrthPadding;
		}

		float IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetRightOrthPadding()
		{
			return RightOrthPadding;
		}

		Vector2 IsometricTargetRenderChainBuilder.IIsometricTargetProvider.GetFootingOffset()
		{
			return FootingOffset;
		}

		bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsIntersectionBBoxWidthByWidget()
		{
			return IsIntersectionBBoxWidthByWidget;
		}

		bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsIsometricSortingIgnored()
		{
			return verticalLayerHelper.IsIsometricSortingIgnored();
		}

		public virtual bool IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external edits are checked. Internal edits are never locked.
			if (!isExternal) {
				return false;
			}
#pragma warning disable 612
			var isLocked = propertyName switch {
					nameof(Size) => true,
					nameof(Pivot) => true,
					nameof(HitTestMethod) => true,
					nameof(VerticalOrderLayer) => true,
					nameof(LeftOrthPadding) => true,
					nameof(RightOrthPadding) => true,
					nameof(FootingOffset) => true,
					nameof(IsIntersectionBBoxWidthByWidget) => true,
					nameof(Interactions) => true,
					nameof(ReplicasGroupsYuzu) => true,
					nameof(IsTapable) => true,
					nameof(EnabledAnimationId) => true,
					nameof(EnabledTrueMarkerId) => true,
					nameof(EnabledFalseMarkerId) => true,
					_ => false
				};
			if (isLocked) {
				return true;
			}
#pragma warning restore 612

			return false;
		}
	}
}
