/*
 * Drives a character widget from two sources of state: values pushed in by the Provide methods for
 * the registered environment, and its own authored replica and bubble-snapping properties. Two
 * FillStateHelper instances are built in CtorPartial, started and stopped in OnInGameChanged, and
 * prodded from OnUpdating, OnAnimated and OnStopping. fillStateHelper runs FillStateInner, which
 * applies visibility, rotation, hide locks and speech bubbles. fillStateByTanHelper runs
 * FillStateByTanInner, which reports the authored replica to CharacterManager. Environment-scoped
 * calls are ignored unless their id matches the one saved by OnRegistered, and the ICharacter
 * members forward to CharacterManager with that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Animations;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.IsometricSorting;
using Cyvinix.Core1.Common.NavigationSystem;
using Cyvinix.Core1.Common.Registrator;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Robot.Layer3.Common.World.Bubbles;
using Robot.Layer3.Common.World.SpeechSystem;
using Yuzu;

namespace Robot.Layer3.Common.World.Characters
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Robot/")]
    public class CharacterWidget : CitronBaseFrame, IBubbleProvider, IPositionConversionTarget, ICharacter, AnimationSyncHelper<CharacterWidget>.IEntity<CharacterWidget>, OnStoppingPattern.IOnStoppingHandler, IPropertyLocker, IsometricTargetRenderChainBuilder.IIsometricTargetProvider
    {
        /// <summary>
        /// Original takes position, rotation and visibility from the provider. Surrogate pushes its
        /// own screen position to the manager and holds a hide lock. Nasted is covered by neither
        /// branch and maps to Undefined in OnRegistered.
        /// </summary>
        public enum HidingMode
        {
            Original,
            Nasted,
            Surrogate,
        }

        /// <summary>
        /// None means "no own preference": IsSnappable then uses the value last passed to
        /// ProvideBubbleSnappingType.
        /// </summary>
        public enum BubbleSnappingType
        {
            None,
            True,
            False,
        }

        /// <summary>
        /// Id of the animation that StartParallelAnimation runs markers on; without an animation of
        /// this id, parallel animations are skipped.
        /// </summary>
        const string ParallelAnimationCustomizationId = "Customization";

        public AnimationSyncHelper<CharacterWidget> AnimationSyncHelper { get; private set; }
        LockHelper.ILock hiddenLock;
        LockHelper.ILock hiddenByAttentionLock;

        /// <summary>
        /// Each ...ByProvider field holds the latest value pushed in, and its applied... partner
        /// holds what FillStateInner last acted on, so bubbles and locks change only when the two
        /// differ.
        /// </summary>
        string replicaTextByProvider;
        ITexture replicaSpriteByProvider;
        bool replicaIsCinematicByProvider;
        /// <summary>
        /// Mirror of the replica last sent to BubblesManager; CleanStateInner and FillStateInner
        /// compare against it to avoid resending.
        /// </summary>
        string appliedTextToBubble;
        ITexture appliedSpriteToBubble;
        bool appliedIsCinematicToBubble;

        bool isOnlyAcceptorsByProvider;
        bool appliedIsOnlyAcceptorsByProvider;
        /// <summary>
        /// Seconds counted in OnUpdating and compared with characterOutOfViewSeconds while
        /// hiddenByAttentionLock is held; reset to zero whenever no such lock is held.
        /// </summary>
        float currentCharacterOutOfViewSeconds;
        bool byGlobalContextByProvider;
        bool appliedByGlobalContextByProvider;
        BubbleSnappingType bubbleSnappingTypeByProvider;

        /// <summary>
        /// fillStateHelper applies provider-driven state; fillStateByTanHelper reports the widget's
        /// own animated replica. Both are created in CtorPartial.
        /// </summary>
        FillStateHelper fillStateHelper;
        FillStateHelper fillStateByTanHelper;

        /// <summary>
        /// True after FillStateByTanInner sent a non-empty replica, so CleanStateInner knows it
        /// must send an empty one to withdraw it.
        /// </summary>
        bool isSaidByTan;

        /// <summary>
        /// Set by OnRegistered; any call carrying a different environment id is ignored, and it is
        /// passed back on every manager call.
        /// </summary>
        int appliedEnvironmentId;
        float characterOutOfViewSeconds;

        /// <summary>
        /// Returns, for each ancestor of the chosen anchor widget, a weak reference to that
        /// ancestor and the anchor's position in its space. Returns null when this widget is not
        /// under requiredTopmostParent or when no ancestor was collected.
        /// </summary>
        List<(WeakReference<Widget> Character, Vector2 Position)> IBubbleProvider.GetBubbleAnchorPoint(Anchor anchor, Widget requiredTopmostParent)
        {
            var result = new List<(WeakReference<Widget>, Vector2)>();
            // Any anchor other than the three listed, including TopRight, falls back to the
            // top-right anchor node.
            var anchorNode = anchor switch {
                Anchor.TopLeft => TopLeftAnchor,
                Anchor.MiddleLeft => MiddleLeftAnchor,
                Anchor.MiddleRight => MiddleRightAnchor,
                _ => TopRightAnchor
            };

            if (anchorNode is null)
                throw new System.InvalidOperationException($"Missing anchorNode {anchor} for character \"{Id}\"");

            // Callers asking about a different widget tree get null rather than points in a space
            // they cannot use.
            if (requiredTopmostParent != this.FindTopmostParentWidget())
                return null;

            var nodeToProvidePoint = anchorNode;
            // Walks upward one parent at a time; the anchor itself is never added, only its
            // ancestors, and the walk stops at a null parent or once a node's topmost parent
            // differs.
            while (nodeToProvidePoint.FindTopmostParentWidget() == requiredTopmostParent)
            {
                nodeToProvidePoint = nodeToProvidePoint.ParentWidget;
                if (nodeToProvidePoint is null)
                    break;
                result.Add((new WeakReference<Widget>(nodeToProvidePoint), anchorNode.CalcPositionInSpaceOf(nodeToProvidePoint)));
            }

            return result.Count == 0 ? null : result;
        }

        bool IBubbleProvider.IsSnappable()
        {
            // The widget's own setting wins unless it is None. Example: BubbleSnappable None,
            // provider True gives true; BubbleSnappable False, provider True gives false.
            var bubbleSnappingType = BubbleSnappable == BubbleSnappingType.None ? bubbleSnappingTypeByProvider : BubbleSnappable;

            return bubbleSnappingType == BubbleSnappingType.True;
        }

        /// <summary>
        /// Saves the environment id and the out-of-view timeout used by FillStateInner, then
        /// registers with the animation sync helper using the default runtime animation as the only
        /// synced animation.
        /// </summary>
        public void OnRegistered(string characterId, int environmentId, float outOfViewSeconds)
        {
            appliedEnvironmentId = environmentId;
            characterOutOfViewSeconds = outOfViewSeconds;
            AnimationSyncHelper.OnRegistered(
                characterId,
                environmentId,
                HiddenMode switch { HidingMode.Original => BaseAnimationSyncHelper.HidingMode.Original, HidingMode.Surrogate => BaseAnimationSyncHelper.HidingMode.Surrogate, _ => BaseAnimationSyncHelper.HidingMode.Undefined },
                new[] { DefaultRuntimeAnimationId }
            );
        }

        public void OnUnregistered()
        {
            AnimationSyncHelper.OnUnregistered();
        }

        /// <summary>
        /// Applies a transform only for the registered environment and only in Original mode;
        /// Surrogate and Nasted widgets keep their own placement.
        /// </summary>
        public void ProvideMove(CharacterTransform transform, int environmentId)
        {
            if (appliedEnvironmentId != environmentId)
                return;

            if (HiddenMode == HidingMode.Original)
            {
                Position = transform.Position;
                // Goes through the ActualModelRotation setter, which subtracts
                // ModelRotationCorrection and reapplies the model rotation.
                ActualModelRotation = transform.Rotation;
            }
        }

        /// <summary>
        /// Not filtered by environment id; both flags are written inside one transaction of
        /// fillStateHelper.
        /// </summary>
        public void ProvideHiddenState(bool isVisible, bool byGlobalContext)
        {
            using (fillStateHelper.BeginTransaction())
            {
                fillStateHelper.SetField(ref isVisibleByProvider, ref isVisible);
                fillStateHelper.SetField(ref byGlobalContextByProvider, ref byGlobalContext);
            }
        }

        public void ProvideReplica(ReplicaDescription replica, int environmentId)
        {
            if (appliedEnvironmentId != environmentId)
                return;
            
            // Text, sprite and cinematic flag are set in one transaction, so FillStateInner
            // compares all three against the applied values together.
            using (fillStateHelper.BeginTransaction())
            {
                fillStateHelper.SetField(ref replicaTextByProvider, in replica.Text);
                fillStateHelper.SetField(ref replicaSpriteByProvider, in replica.Sprite);
                fillStateHelper.SetField(ref replicaIsCinematicByProvider, in replica.IsCinematic);
            }
        }

        public void ProvideBubbleSnappingType(BubbleSnappingType bubbleSnappingType, int environmentId)
        {
            if (appliedEnvironmentId != environmentId)
                return;
            
            // Stored without a transaction; it is read only when IsSnappable is called.
            bubbleSnappingTypeByProvider = bubbleSnappingType;
        } 

        public void OnTwinsChanged(List<CharacterWidget> twins)
        {
            // isOnlyAcceptors ends up true when no twin has a mode other than Original, including
            // when the list is empty.
            var acceptor = twins.Find(f => f.HiddenMode != HidingMode.Original);
            using (fillStateHelper.BeginTransaction())
            {
                var isOnlyAcceptors = acceptor is null;
                fillStateHelper.SetField(ref isOnlyAcceptorsByProvider, ref isOnlyAcceptors);
            }
        }

        /// <summary>
        /// Only Original widgets take moves and visibility from the provider, so only they count as
        /// controllable.
        /// </summary>
        public bool IsControllableKind() => HiddenMode == HidingMode.Original;

        public override void OnTrigger(string property, object value, double animationTimeCorrection = 0)
        {
            base.OnTrigger(property, value, animationTimeCorrection);
            // Runs after the base trigger handling so the sync helper sees the animation state
            // that the trigger produced.
            AnimationSyncHelper.OnTrigger();
        }

        protected override void OnInGameChanged()
        {
            base.OnInGameChanged();
            // Without an Id the widget cannot be registered, so neither helper is started or
            // stopped.
            if (Id == null)
                return;

            if (this.IsInGame())
            {
                // Registration comes before the helpers start, so CharacterManager knows this
                // widget before its first fill reports anything.
                CharacterManager.Instance.Register(Id, this);
                fillStateByTanHelper.Start();
                fillStateHelper.Start();
            }
            else
            {
                fillStateByTanHelper.Stop();
                fillStateHelper.Stop();
            }
        }

        protected override void OnUpdating(float delta)
        {
            // The timer grows every update; FillStateInner decides whether it matters and resets
            // it when no attention lock is held.
            currentCharacterOutOfViewSeconds += delta;
            // Forcing a re-evaluation each update lets the out-of-view timeout in FillStateInner
            // be rechecked as time passes, even when no provider value changed.
            fillStateHelper.ForceModelChanges();
        }

        protected override void OnAnimated()
        {
            base.OnAnimated();
            // Animated properties such as ReplicaText or BubbleSnappable may have changed, so the
            // authored-state helper is told its model changed.
            fillStateByTanHelper.ModelChanged(null, false);
        }

        void OnStoppingPattern.IOnStoppingHandler.OnStopping()
        {
            // Both helpers are forced so the final state is applied before the widget stops.
            fillStateByTanHelper.ForceModelChanges();
            fillStateHelper.ForceModelChanges();
        }

        [YuzuMember]
        [TangerineStaticProperty]
        public string CustomAnimationPrefixName { get; [System.Obsolete("Yuzu Only")] set; } = "Custom_";

        /// <summary>
        /// Node references are resolved on every access; CharacterModel is null when no child with
        /// the id Model3D exists.
        /// </summary>
        Node3D CharacterModel => characterModelRef?.GetNode(this);
        NodeReference<Widget> topLeftAnchorRef = new NodeReference<Widget>("TopLeftAnchor");
        NodeReference<Widget> middleLeftAnchorRef = new NodeReference<Widget>("MiddleLeftAnchor");
        NodeReference<Widget> topRightAnchorRef = new NodeReference<Widget>("TopRightAnchor");
        NodeReference<Widget> middleRightAnchorRef = new NodeReference<Widget>("MiddleRightAnchor");
        NodeReference<Node3D> characterModelRef = new NodeReference<Node3D>("Model3D");

        Widget TopLeftAnchor => topLeftAnchorRef?.GetNode(this);
        Widget MiddleLeftAnchor => middleLeftAnchorRef?.GetNode(this);
        Widget TopRightAnchor => topRightAnchorRef?.GetNode(this);
        Widget MiddleRightAnchor => middleRightAnchorRef?.GetNode(this);

        /// <summary>
        /// The editor shows DisplayAnimationId while runtime code reads AnimationId through
        /// DefaultRuntimeAnimationId; both come from selectDefaultAnimationsHelper.
        /// </summary>
        [YuzuMember]
        [TangerineDropDownListPropertyEditor("TangerineListDefaultAnimationIds")]
        [TangerineStaticProperty]
        [System.Obsolete("Yuzu Only")]
        public string DefaultAnimationId { get => selectDefaultAnimationsHelper.DisplayAnimationId; set => selectDefaultAnimationsHelper.DisplayAnimationId = value; }

        [YuzuMember]
        [TangerineStaticProperty]
        public HidingMode HiddenMode { get; [System.Obsolete("Yuzu Only")] set; } = HidingMode.Original;

        [YuzuMember]
        public BubbleSnappingType BubbleSnappable
        {
            get => bubbleSnappable;
            [System.Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref bubbleSnappable, ref value);
        }
        BubbleSnappingType bubbleSnappable;

        public string DefaultRuntimeAnimationId => selectDefaultAnimationsHelper.AnimationId;

        const string SelfRotationGroupName = "Self-rotating";

        /// <summary>
        /// Stored rotation in degrees before ModelRotationCorrection is added; every write
        /// reapplies the model rotation.
        /// </summary>
        [YuzuMember]
        public float ModelRotation
        {
            get => modelRotation;
            [System.Obsolete("Yuzu Only")]
            set {
                modelRotation = value;
                ApplyRotation();
            }
        }
        /// <summary>
        /// Stays false until OnBuilt, so ApplyRotation does nothing while the widget is still being
        /// built.
        /// </summary>
        bool isInstantiated = false;
        float modelRotation = 0;

        [YuzuMember]
        [TangerineGroup(SelfRotationGroupName)]
        public bool IsSelfRotating { get; [System.Obsolete("Yuzu Only")] set; }
        
        [YuzuMember]
        [TangerineGroup(SelfRotationGroupName)]
        [TangerineValidRange(0, float.MaxValue, WarningLevel = ValidationResult.Error)]
        public float SelfRotationTimeBeforeSec { get; [System.Obsolete("Yuzu Only")] set; }
        
        [YuzuMember]
        [TangerineGroup(SelfRotationGroupName)]
        [TangerineValidRange(0, float.MaxValue, WarningLevel = ValidationResult.Error)]
        public float SelfRotationTimeAfterSec { get; [System.Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// Reads the self-rotation values named in the constructor from the navigation path
        /// animation found in OnBuilt.
        /// </summary>
        readonly NavigationPathValuesHelper pathValuesHelper;

        [YuzuMember]
        public string ReplicaText {
            get => replicaText;
            [System.Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref replicaText, ref value);
        }
        string replicaText;

        [YuzuMember]
        public ITexture ReplicaSprite {
            get => replicaSprite;
            [System.Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref replicaSprite, ref value);
        }
        ITexture replicaSprite;

        [YuzuMember]
        public IsometricVerticalLayerHelper.VerticalLayer VerticalOrderLayer
        {
            get => verticalLayerHelper.VerticalOrderLayer;
            [System.Obsolete("Yuzu Only")]
            set => verticalLayerHelper.VerticalOrderLayer = value;
        }

        [YuzuMember]
        [TangerineStaticProperty]
        public bool IsVerticalOrderLayerOverriden
        {
            get => verticalLayerHelper.IsVerticalOrderLayerOverriden;
            [System.Obsolete("Yuzu Only")]
            set => verticalLayerHelper.IsVerticalOrderLayerOverriden = value;
        }

        [YuzuMember]
        public IsometricVerticalLayerHelper.VerticalLayer OverridenVerticalOrderLayer
        {
            get => verticalLayerHelper.OverridenVerticalOrderLayer;
            [System.Obsolete("Yuzu Only")]
            set => verticalLayerHelper.OverridenVerticalOrderLayer = value;
        }

        [YuzuMember]
        public int HeightAboveFloor { get; [System.Obsolete("Yuzu Only")] set; } = 0;
        
        [YuzuMember]
        [TangerineValidRange(0, float.MaxValue)]
        public float LeftOrthPadding { get; [System.Obsolete("Yuzu Only")] set; } = 0;
        
        [YuzuMember]
        [TangerineValidRange(0, float.MaxValue)]
        public float RightOrthPadding { get; [System.Obsolete("Yuzu Only")] set; } = 0;
        
        [YuzuMember]
        public Vector2 FootingOffset { get; [System.Obsolete("Yuzu Only")] set; } = Vector2.Zero;
        
        [YuzuMember]
        public bool IsIntersectionBBoxWidthByWidget { get; [System.Obsolete("Yuzu Only")] set; } = true;
        
        [YuzuMember]
        [TangerineStaticProperty]
        public float MoveSpeed { get; [System.Obsolete("Yuzu Only")] set; } = 0;
        
        [YuzuMember]
        public float RotationSpeed { get; [System.Obsolete("Yuzu Only")] set; } = 0;
        
        [YuzuMember]
        public float RotationalSpeedWhenMoving { get; [System.Obsolete("Yuzu Only")] set; } = 0;
        
        [YuzuMember]
        public Vector2 IdleTime { get; [System.Obsolete("Yuzu Only")] set; } = new(.5f, 1);
        
        [YuzuMember]
        public float BeforeInteractionIdleTime { get; [System.Obsolete("Yuzu Only")] set; } = .5f;
        
        [YuzuMember]
        public float Range { get; [System.Obsolete("Yuzu Only")] set; } = 2000;
        
        [YuzuMember]
        public float DecreaseWeightFactor { get; [System.Obsolete("Yuzu Only")] set; } = .2f;
        
        [YuzuMember]
        public bool IsRewindable { get; [System.Obsolete("Yuzu Only")] set; } = true;

        [YuzuMember]
        public bool IsProtagonist { get; [System.Obsolete("Yuzu Only")] set; } = false;

        readonly SelectAnimationsHelper<OnVisibilityMarker> onVisibilitySelectAnimationsHelper;
        readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectDefaultAnimationsHelper;

        /// <summary>
        /// Extra rotation in degrees added on top of ModelRotation; writing it reapplies the
        /// rotation straight away.
        /// </summary>
        public float ModelRotationCorrection
        {
            get => modelRotationCorrection;
            set
            {
                this.modelRotationCorrection = value;
                ApplyRotation();
            }
        }
        float modelRotationCorrection;

        [TangerineInspect, TangerineStaticProperty, TangerineReadOnly]
        [TangerineGroup(SelfRotationGroupName)]
        public float ActualModelRotation
        {
            get
            {
                // When the parent holds the path animation and the path helper has a rotation for
                // its current time, that rotation wins over the stored values.
                if (Parent != null && Parent.TryFindAnimation(pathValuesHelper.AnimationId, AnimationExtensions.SearchType.Direct, out var animation) && pathValuesHelper.TryGetSelfRotation(animation.Time, out var rotation))
                    return rotation;
                else
                    return ModelRotation + ModelRotationCorrection;
            }
            set
            {
                // Stores value minus the correction, so a later read returns the same value only
                // when no path rotation applies. Example: set 90 with correction 30 stores 60.
                ModelRotation = value - ModelRotationCorrection;
            }
        }

        void ApplyRotation()
        {
            // Skips silently before OnBuilt or when no Model3D child exists; OnBuilt calls this
            // again once building is done.
            if (!isInstantiated || CharacterModel is null)
                return;
            // Rotates the 3D model about the vertical axis, converting degrees to radians; 90
            // degrees becomes about 1.571 radians.
            CharacterModel.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, ActualModelRotation * Mathf.DegToRad);
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("The animation that will be launched when the character's visibility changes")]
        [TangerineDropDownListPropertyEditor("ListTangerineOnVisibilityAnimationIds")]
        public string OnVisibilityAnimationName { get => onVisibilitySelectAnimationsHelper.DisplayAnimationId; [System.Obsolete("Yuzu Only")] set => onVisibilitySelectAnimationsHelper.DisplayAnimationId = value; }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("The marker of the OnVisibilityAnimationName that will be launched when the character has become visible")]
        [TangerineDropDownListPropertyEditor("ListTangerineOnVisibilityMarkerIds")]
        public string OnVisibilityVisibleMarkerId {
            get => onVisibilitySelectAnimationsHelper.GetMarkerId(OnVisibilityMarker.Visible);
            [System.Obsolete("Yuzu Only")] set => onVisibilitySelectAnimationsHelper.SetMarkerId(OnVisibilityMarker.Visible, value);
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("The marker of the OnVisibilityAnimationName that will be launched when the character has become invisible")]
        [TangerineDropDownListPropertyEditor("ListTangerineOnVisibilityMarkerIds")]
        public string OnVisibilityInvisibleMarkerId
        {
            get => onVisibilitySelectAnimationsHelper.GetMarkerId(OnVisibilityMarker.Invisible);
            [System.Obsolete("Yuzu Only")] set => onVisibilitySelectAnimationsHelper.SetMarkerId(OnVisibilityMarker.Invisible, value);
        }

        [YuzuMember]
        [TangerineTooltip("Default Replica for non interactive static items")]
        public string NotIntrestedReplica { get; [System.Obsolete("Yuzu Only")] set; }

        private enum OnVisibilityMarker
        {
            Visible,
            Invisible
        }

        /// <summary>
        /// Helpers are created here because the Yuzu-bound properties delegate to them and may be
        /// written during deserialization.
        /// </summary>
        public CharacterWidget()
        {
            // The three names tell the path helper which properties hold the self-rotation flag
            // and the timings before and after.
            pathValuesHelper = new NavigationPathValuesHelper(this, null, nameof(IsSelfRotating), nameof(SelfRotationTimeBeforeSec), nameof(SelfRotationTimeAfterSec));
            verticalLayerHelper = new IsometricVerticalLayerHelper(this, 15, 20);
            // The default animation selector has no markers; the visibility selector maps its two
            // markers to the markers named Visible and Invisible.
            selectDefaultAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Default", System.Array.Empty<(SelectAnimationsHelper.VoidMarkers, string)>());
            onVisibilitySelectAnimationsHelper = new SelectAnimationsHelper<OnVisibilityMarker>(
                this,
                "OnVisibility",
                new[] { (OnVisibilityMarker.Visible, "Visible"), (OnVisibilityMarker.Invisible, "Invisible") }
            );
            // Sorting for isometric rendering goes through this widget's IIsometricTargetProvider
            // members.
            RenderChainBuilder = new IsometricTargetRenderChainBuilder(this, this);
            CtorPartial();
        }

        /// <summary>
        /// Named by the drop-down attributes above; each returns the choices of one animation
        /// selector.
        /// </summary>
        public IEnumerable<(string name, object value)> TangerineListDefaultAnimationIds() => selectDefaultAnimationsHelper.TangerineListAnimationIds();

        public IEnumerable<(string name, object value)> ListTangerineOnVisibilityAnimationIds() => onVisibilitySelectAnimationsHelper.TangerineListAnimationIds();

        public IEnumerable<(string name, object value)> ListTangerineOnVisibilityMarkerIds() => onVisibilitySelectAnimationsHelper.TangerineListMarkerIds(includeEmptyMarker: false);

        /// <summary>
        /// Starts true, so a widget with no provider call stays visible in Original mode.
        /// </summary>
        bool isVisibleByProvider = true;

        /// <summary>
        /// Clean callback of fillStateHelper: releases both hide locks, withdraws any bubble or
        /// authored replica it showed, then unregisters from CharacterManager.
        /// </summary>
        void CleanStateInner()
        {
            hiddenLock?.Free();
            hiddenLock = null;
            hiddenByAttentionLock?.Free();
            hiddenByAttentionLock = null;
            currentCharacterOutOfViewSeconds = 0;

            // An empty replica is sent only when something was shown, so repeated cleanups send
            // nothing extra.
            if (!string.IsNullOrEmpty(appliedTextToBubble) || appliedSpriteToBubble != null)
            {
                appliedTextToBubble = string.Empty;
                appliedSpriteToBubble = null;
                BubblesManager.Instance.SetReplica(this, ReplicaDescription.BuildEmpty());
            }

            if (isSaidByTan)
            {
                isSaidByTan = false;
                CharacterManager.Instance.Say(Id, ReplicaDescription.BuildEmpty(), appliedEnvironmentId);
            }

            CharacterManager.Instance.Unregister(Id, this);
        }

        /// <summary>
        /// Fill callback of fillStateHelper. The order matters: visibility is applied first because
        /// the bubble step at the end reads Visible, and the attention-lock step reads the
        /// global-context flag before its applied copy is updated.
        /// </summary>
        void FillStateInner(bool animated)
        {
            // Path rotation depends on animation time, so it is reapplied on every fill while the
            // path helper is active.
            if (pathValuesHelper.IsActive)
                ApplyRotation();

            appliedIsOnlyAcceptorsByProvider = isOnlyAcceptorsByProvider;

            if (HiddenMode == HidingMode.Original)
            {
                // A non-animated fill always reapplies visibility, even when it has not changed,
                // so the widget snaps to a consistent state.
                if (Visible != isVisibleByProvider || !animated)
                {
                    Visible = isVisibleByProvider;

                    // Animated fills play the visibility marker from its start and skip it when
                    // that marker is already running; non-animated fills jump to its end. Triggers
                    // are not fired in either case.
                    onVisibilitySelectAnimationsHelper.TryRunAnimation(
                        Visible ? OnVisibilityMarker.Visible : OnVisibilityMarker.Invisible,
                        animated ? AnimationExtensions.StartMode.IgnoreSameMarker : AnimationExtensions.StartMode.Always,
                        progress: animated ? 0 : 1,
                        AnimationExtensions.TriggersInvocationMode.Ignore
                    );
                    // Advancing all animations after showing keeps the freshly visible hierarchy
                    // from displaying stale frames.
                    if (isVisibleByProvider)
                        this.AdvanceAnimationsRecursive();
                }

                // Takes the attention hide lock only when the provider hides the widget by global
                // context, every twin is Original, and no lock is held yet.
                if (!isVisibleByProvider && byGlobalContextByProvider && appliedIsOnlyAcceptorsByProvider && hiddenByAttentionLock is null)
                {
                    // Locks only on the fill where the global-context flag has just changed,
                    // because applied... is updated right after this block.
                    if (appliedByGlobalContextByProvider != byGlobalContextByProvider)
                    {
                        CharacterManager.Instance.HideExactLocker.Lock(Id, ref hiddenByAttentionLock);
                        currentCharacterOutOfViewSeconds = 0;
                    }
                }

                
            }

            appliedByGlobalContextByProvider = byGlobalContextByProvider;

            if (HiddenMode == HidingMode.Surrogate)
            {
                // Surrogate widgets report where they appear on screen, passing themselves as the
                // reason; nothing is sent when the host cannot compute a position.
                var screenPostion = WorldManager.Instance.ScreenConversationHost.CalculatePositionFor(this);
                if (screenPostion != null)
                {
                    CharacterManager.Instance.Move(Id, new CharacterTransform(screenPostion.Value, ActualModelRotation), appliedEnvironmentId, this);
                }
            }

            // The Surrogate hide lock is taken once and kept until CleanStateInner frees it.
            if (hiddenLock is null && HiddenMode == HidingMode.Surrogate)
            {
                CharacterManager.Instance.HideExactLocker.Lock(Id, ref hiddenLock);
            }

            if (hiddenByAttentionLock is not null)
            {
                // Attention counts as being in view, so the out-of-view timer restarts while the
                // character is attended.
                if (CharacterManager.Instance.IsCharacterAttended(this))
                    currentCharacterOutOfViewSeconds = 0;

                // Release when some twin is no longer Original, or when the timer passes the
                // registered timeout while the global context is off. Example: timeout 3 and
                // byGlobalContext false, the lock is freed on the first fill after more than 3
                // unattended seconds.
                if (!appliedIsOnlyAcceptorsByProvider || (currentCharacterOutOfViewSeconds > characterOutOfViewSeconds && !byGlobalContextByProvider))
                {
                    hiddenByAttentionLock.Free();
                    hiddenByAttentionLock = null;
                }
            }
            else
            {
                currentCharacterOutOfViewSeconds = 0;
            }

            if (Visible)
            {
                // The bubble is updated only when text, sprite or cinematic flag differs from what
                // was last sent.
                if (replicaTextByProvider != appliedTextToBubble || replicaSpriteByProvider != appliedSpriteToBubble || replicaIsCinematicByProvider != appliedIsCinematicToBubble)
                {
                    appliedTextToBubble = replicaTextByProvider;
                    appliedSpriteToBubble = replicaSpriteByProvider;
                    appliedIsCinematicToBubble = replicaIsCinematicByProvider;
                    BubblesManager.Instance.SetReplica(this, new ReplicaDescription(replicaTextByProvider, replicaSpriteByProvider, replicaIsCinematicByProvider));
                }
            }
            else
            {
                // When hidden, the bubble is emptied once and the applied values are reset, so a
                // later show sends the replica again.
                if (!string.IsNullOrEmpty(appliedTextToBubble) || appliedSpriteToBubble != null || appliedIsCinematicToBubble)
                {
                    appliedTextToBubble = string.Empty;
                    appliedSpriteToBubble = null;
                    appliedIsCinematicToBubble = false;
                    BubblesManager.Instance.SetReplica(this, ReplicaDescription.BuildEmpty());
                }
            }
        }

        /// <summary>
        /// Fill callback of fillStateByTanHelper: reports the authored ReplicaText and
        /// ReplicaSprite on every fill, including empty ones, and flags whether something non-empty
        /// was said.
        /// </summary>
        void FillStateByTanInner(bool animated)
        {
            var replica = new ReplicaDescription(replicaText, replicaSprite);
            isSaidByTan = !replica.IsEmpty();
            CharacterManager.Instance.Say(Id, replica, appliedEnvironmentId);
            // Only Original widgets report their own BubbleSnappable setting to the manager.
            if(HiddenMode == HidingMode.Original)
                CharacterManager.Instance.SetupBubbleSnappingType(Id, BubbleSnappable, appliedEnvironmentId, this);
                
        }

        Widget IPositionConversionTarget.GetConversionTarget()
        {
            return this;
        }

        /// <summary>
        /// The ICharacter members below add this widget's Id and registered environment id to each
        /// CharacterManager call.
        /// </summary>
        void ICharacter.Say(ReplicaDescription replica)
        {
            CharacterManager.Instance.Say(Id, replica, appliedEnvironmentId);
        }

        void ICharacter.SaySafe(ReplicaDescription replica, ReplicaDescription expectedReplica)
        {
            CharacterManager.Instance.SaySafe(Id, replica, expectedReplica, appliedEnvironmentId);
        }

        void ICharacter.Quiet()
        {
            CharacterManager.Instance.Quiet(Id, appliedEnvironmentId);
        }

        void ICharacter.QuietSafe(ReplicaDescription expectedReplica)
        {
            CharacterManager.Instance.QuietSafe(Id, expectedReplica, appliedEnvironmentId);
        }

        /// <summary>
        /// Builds the fallback replica from the NotIntrestedReplica text alone.
        /// </summary>
        ReplicaDescription ICharacter.GetNotInterestedReplica() => new ReplicaDescription(NotIntrestedReplica);

        CharacterTransform? ICharacter.GetTransform(int forEnvironmentId)
        {
            // A transform is returned only for the registered environment; others get null.
            return appliedEnvironmentId == forEnvironmentId ? new(Position, ActualModelRotation) : null;
        }

        void ICharacter.Move(CharacterTransform characterTransform, object reason)
        {
            CharacterManager.Instance.Move(Id, characterTransform, appliedEnvironmentId, reason);
        }

        void ICharacter.Animate(CharacterAnimation characterAnimation, object reason)
        {
            // The requested marker is always played on the default runtime animation, with the
            // marker, time and reason taken from characterAnimation.
            CharacterManager.Instance.Animate(Id, new AnimationState[] { new(selectDefaultAnimationsHelper.AnimationId, characterAnimation.MarkerName, characterAnimation.AnimationTime, characterAnimation.Reason) }, appliedEnvironmentId, reason);     
        }

        void ICharacter.StartParallelAnimation(string animationName)
        {
            // Parallel animations apply only to Original widgets that own a Customization
            // animation.
            if (HiddenMode != HidingMode.Original)
                return;

            if (!Animations.TryFind(ParallelAnimationCustomizationId, out var animation))
                return;

            // Restarts nothing when the requested marker is already the running one; otherwise the
            // marker is started on the Customization animation.
            if (animation.RunningMarkerId == null || !animation.RunningMarkerId.Equals(animationName))
                TryRunAnimation(animationName, ParallelAnimationCustomizationId);
        }

        List<string> ICharacter.GetAnimations(int forEnvironmentId)
        {
            if (appliedEnvironmentId != forEnvironmentId)
                return null;

            // Lists the ids of Play markers on the default runtime animation, or returns null for
            // another environment or when that animation is absent.
            if (!this.Animations.TryFind(selectDefaultAnimationsHelper.AnimationId, out var animation))
                return null;

            var result = new List<string>();
            foreach(var marker in animation.Markers)
            {
                if (marker.Action == MarkerAction.Play)
                    result.Add(marker.Id);
            }
            return result;
        }

        bool ICharacter.IsAcceptsCharacterId(string characterId)
        {
            return characterId == Id;
        }

        bool ICharacter.IsEnabled()
        {
            // Hidden widgets still count as enabled while some twin is not Original.
            return Visible || !appliedIsOnlyAcceptorsByProvider;
        }

        bool ICharacter.IsCharacterAttended()
        {
            return CharacterManager.Instance.IsCharacterAttended(this);
        }

        bool IsometricTargetRenderChainBuilder.IIsometricTargetProvider.IsSkipByCulling(RenderChain renderChain)
        {
            // Culled when not globally visible, when clipping is NoRender, or when the widget
            // fails the clip-region test of this render chain.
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

        readonly IsometricVerticalLayerHelper verticalLayerHelper;

        /// <summary>
        /// Internal edits are never locked; external edits are refused for the listed properties
        /// and allowed for all others.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
                return false;
            
            switch (propertyName)
            {
                case nameof(Id):
                case nameof(Size):
                case nameof(Pivot):
                case nameof(HitTestMethod):
                case nameof(LeftOrthPadding):
                case nameof(RightOrthPadding):
                case nameof(FootingOffset):
                case nameof(IsIntersectionBBoxWidthByWidget):
                case nameof(RotationSpeed):
                case nameof(RotationalSpeedWhenMoving):
                case nameof(MoveSpeed):
                case nameof(IdleTime):
                case nameof(BeforeInteractionIdleTime):
                case nameof(Range):
                case nameof(DecreaseWeightFactor):
                case nameof(VerticalOrderLayer):
                case nameof(FreezeInvisible):
                case nameof(IsRewindable):
                case nameof(IsProtagonist):
                case nameof(OnVisibilityAnimationName):
                case nameof(OnVisibilityVisibleMarkerId):
                case nameof(CustomAnimationPrefixName):
                case nameof(DefaultAnimationId):
                case nameof(OnVisibilityInvisibleMarkerId):
                case nameof(NotIntrestedReplica):
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Marks the widget as built, refreshes the vertical layer, and resets the path helper
        /// before the first real rotation is applied.
        /// </summary>
        protected override void OnBuilt()
        {
            base.OnBuilt();
            isInstantiated = true;
            verticalLayerHelper.NotifyOwnerChanged();

            // The path animation is taken to be the first one that animates Position; if none
            // exists, the id passed on is null.
            var animationId = this.Animators
                .Where(animator => "Position" == animator.TargetPropertyPath)
                .Select((animator) => animator.AnimationId)
                .FirstOrDefault();

            pathValuesHelper.Reset(animationId);
            OnBuiltPartial();
            // Called last, after isInstantiated is set and the path helper is reset, so the model
            // gets its first correct rotation.
            ApplyRotation();
        }

        /// <summary>
        /// Creates both fill-state helpers, batched by the game's frame index, and the animation
        /// sync helper tied to CharacterManager; called from the constructor.
        /// </summary>
        void CtorPartial()
        {
            // Only this helper has a clean callback, so releasing locks and unregistering happen
            // through fillStateHelper.
            fillStateHelper = new FillStateHelper(
                false,
                true,
                false,
                onFillState: FillStateInner,
                onStartState: null,
                onCleanState: CleanStateInner,
                onRestartState: null,
                batchProvider: Game.Instance.GetFrameIndex
            );
            fillStateByTanHelper = new FillStateHelper(
                false,
                true,
                false,
                onFillState: FillStateByTanInner,
                onStartState: null,
                onCleanState: null,
                onRestartState: null,
                batchProvider: Game.Instance.GetFrameIndex
            );
            AnimationSyncHelper = new AnimationSyncHelper<CharacterWidget>(this, CharacterManager.Instance.AnimationSyncManagerHelper);
        }

        /// <summary>
        /// ICharacter.Id is read from the base widget Id.
        /// </summary>
        string ICharacter.Id => base.Id;

        void OnBuiltPartial()
        {
            // Makes the widget a hit-test target once it is built.
            HitTestTarget = true;
        }
    }
}
