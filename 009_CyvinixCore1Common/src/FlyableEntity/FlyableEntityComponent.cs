/*
 * Each late update lays out the owner widget so it spans from a start target to an end target,
 * measured in the parent's space. The start point sets Position. The span to the end point is
 * fitted by Size or Scale, and optionally by Rotation. Then the direction animation helper is
 * asked to run the animation for the span's quadrant. Targets are swapped only through
 * TrySetTarget, which detaches the old target and replays the component-owner, owner, built and
 * in-game notifications on the new one. The lifecycle overrides forward the same notifications to
 * both targets, and isBuilt lets a target set late still receive OnBuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.FlyableEntity
{
    [TangerineRegisterComponent]
    [TangerineAllowedParentTypes(typeof(Widget))]
    [TangerineMenuPath("Layout/")]
    [TangerineTooltip(
        "[Art]\nЗадается возможность привязать начало и конец сплайна к виджету.\n\nSets the ability to bind the beginning and end of the spline to the widget ")]
    public class FlyableEntityComponent : CitronComponent<FlyableEntityComponent>, IObjectAcceptor<FlyableEntityPath>,
        IReferencableComponent
    {
        /// <summary>
        /// Maps each AnimationDirection to a marker id under DisplayAnimationId. It is created in
        /// the constructor and handed each new owner in OnOwnerChanged.
        /// </summary>
        private readonly SelectAnimationsHelper<AnimationDirection> directionAnimationHelper;

        private IFlyableEntityTarget startTarget;
        private IFlyableEntityTarget endTarget;
        /// <summary>
        /// Set in OnBuilt and never cleared here. TrySetTarget reads it to decide whether a newly
        /// set target needs OnBuilt.
        /// </summary>
        private bool isBuilt;

        /// <summary>
        /// Only the non-null ends of a path are applied. A path therefore cannot clear a target,
        /// and an absent end keeps the current one.
        /// </summary>
        FlyableEntityPath IObjectAcceptor<FlyableEntityPath>.Value
        {
            set
            {
                if (value.StartTarget != null) StartTarget = value.StartTarget;
                if (value.EndTarget != null) EndTarget = value.EndTarget;
            }
        }

        protected override void OnLateUpdate(float delta)
        {
            base.OnLateUpdate(delta);

            // This return is before the try, so a disabled component does not reach OnUpdate.
            // Returns inside the try still reach it.
            if (!Enabled) return;

            try
            {
                var owner = Owner?.AsWidget;
                var ownerParent = Owner?.Parent?.AsWidget;

                // Targets are resolved in the parent's space because that is the space
                // owner.Position is expressed in.
                if (ownerParent == null || owner == null) return;

                // When TargetingEnabled is false, the resolved start point is still used for the
                // span even though the widget is not moved.
                if (startTarget != null && startTarget.TryGetPositionInSpaceOf(ownerParent, out var startPosition))
                {
                    if (TargetingEnabled)
                    {
                        owner.Position = startPosition;
                    }
                }
                else
                {
                    startPosition = owner.Position;
                }

                // Without a resolvable end point, nothing is fitted and no direction animation
                // runs.
                if (endTarget == null || !endTarget.TryGetPositionInSpaceOf(ownerParent, out var endPosition)) return;

                if (TargetingEnabled)
                {
                    // A zero pivot puts Position at the widget's origin, so Size or Scale
                    // stretches from the start point toward the end point.
                    owner.Pivot = Vector2.Zero;
                }

                float dX = endPosition.X - startPosition.X;
                float dY = endPosition.Y - startPosition.Y;

                // Classifies the span's sign pair. For example, (10,-5) gives TopRight and (0,5)
                // gives BottomRight. A zero span gives BottomRight because the first test wins.
                AnimationDirection CalcAnimationDirection()
                {
                    if (dX >= 0 && dY >= 0) return AnimationDirection.BottomRight;
                    if (dX <= 0 && dY <= 0) return AnimationDirection.TopLeft;
                    if (dX < 0 && dY > 0) return AnimationDirection.BottomLeft;
                    if (dX > 0 && dY < 0) return AnimationDirection.TopRight;

                    // Reached only when a component is NaN, since the four tests above cover every
                    // other sign pair.
                    return AnimationDirection.TopRight;
                }

                // For the Size and Scale fits the raw span is used as is; the rotation fits
                // replace it below.
                var newVector = new Vector2(dX, dY);
                float newRotation = 0.0f;

                switch (FitType)
                {
                    case FitTypeEnum.RotationAndSize:
                    case FitTypeEnum.RotationAndScale:
                        var oldLength = newVector.Length;
                        var ownerLength = owner.Size.Length;

                        // A zero span collapses the target size to zero with no rotation. A
                        // zero-size owner gives no direction to rotate, so the raw span is kept.
                        if (oldLength.EqualsApproximate(0))
                        {
                            newRotation = 0;
                            newVector = Vector2.Zero;
                        }
                        else if (ownerLength.EqualsApproximate(0))
                        {
                            newRotation = 0;
                        }
                        else
                        {
                            // The arc tangent gives the signed angle from Size to span in
                            // -180..180 degrees. For example, Size (100,0) and span (0,50)
                            // give 90.
                            newRotation = (float)Math.Atan2(
                                owner.Size.X * newVector.Y - owner.Size.Y * newVector.X,
                                newVector.X * owner.Size.X + newVector.Y * owner.Size.Y) * Mathf.RadToDeg;

                            // The rotation already turns Size onto the span, so only the length
                            // changes. For example, Size (100,0) with span (0,50) gives rotation
                            // 90 and new vector (50,0).
                            newVector = owner.Size * oldLength / ownerLength;
                        }

                        break;
                }

                // For the Size and Scale fits newRotation stays 0, so an enabled component resets
                // any rotation.
                if (owner.Rotation != newRotation && TargetingEnabled)
                {
                    owner.Rotation = newRotation;
                }

                switch (FitType)
                {
                    case FitTypeEnum.Size:
                    case FitTypeEnum.RotationAndSize:
                        // The span is assigned directly. With the Size fit, a span of (-20,10)
                        // yields Size (-20,10).
                        if (owner.Size != newVector && TargetingEnabled)
                        {
                            owner.Size = newVector;
                        }

                        break;
                    case FitTypeEnum.Scale:
                    case FitTypeEnum.RotationAndScale:
                        if (!owner.Size.X.EqualsApproximate(0) && !owner.Size.Y.EqualsApproximate(0))
                        {
                            // Divides per axis. For example, Size (100,50) and span (200,25) give
                            // Scale (2,0.5).
                            var scaleVector = newVector / owner.Size;

                            if (owner.Scale != scaleVector && TargetingEnabled)
                            {
                                owner.Scale = scaleVector;
                            }
                        }
                        else
                        {
                            // With a near-zero Size axis the division is impossible. Size becomes
                            // (1,1) so that Scale alone carries the span: Size (0,40) and span
                            // (30,60) give Scale (30,60).
                            owner.Size = Vector2.One;
                            
                            var scaleVector = newVector;

                            if (owner.Scale != scaleVector && TargetingEnabled)
                            {
                                owner.Scale = scaleVector;
                            }
                        }

                        break;
                }

                // Runs on every frame where the end point resolves, regardless of
                // TargetingEnabled.
                directionAnimationHelper.TryRunAnimation(CalcAnimationDirection());
            }
            finally
            {
                // The finally block keeps OnUpdate running after the layout, including after
                // returns and exceptions inside the try.
                OnUpdate(delta);
            }
        }

        [YuzuMember]
        [TangerineStaticProperty]
        public string Id
        {
            get => id;
            [Obsolete("Yuzu Only")]
            set => id = value;
        }

        private string id;

        [YuzuMember]
        public bool Enabled
        {
            get => enabled;
            [Obsolete("Yuzu Only")]
            set => enabled = value;
        }

        /// <summary>
        /// Components start enabled; deserialization may overwrite this.
        /// </summary>
        private bool enabled = true;

        [YuzuMember]
        public bool TargetingEnabled
        {
            get => targetingEnabled;
            [Obsolete("Yuzu Only")]
            set => targetingEnabled = value;
        }

        private bool targetingEnabled = true;


        /// <summary>
        /// The setter goes through TrySetTarget, so assigning the same instance does nothing and
        /// any other value gets the full notification sequence.
        /// </summary>
        [YuzuMember]
        public IFlyableEntityTarget StartTarget
        {
            get => startTarget;
            set => TrySetTarget(ref startTarget, value);
        }

        [YuzuMember]
        public IFlyableEntityTarget EndTarget
        {
            get => endTarget;
            set => TrySetTarget(ref endTarget, value);
        }

        [YuzuMember]
        [TangerineStaticProperty]
        public FitTypeEnum FitType
        {
            get => fitType;
            [Obsolete("Yuzu Only")]
            set => fitType = value;
        }

        private FitTypeEnum fitType;

        /// <summary>
        /// The direction properties keep no state of their own; they read and write the helper's
        /// animation and marker ids.
        /// </summary>
        [YuzuMember]
        [TangerineGroup("Direction animation")]
        [Obsolete("Yuzu Only")]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
        public string DirectionAnimationId
        {
            get => directionAnimationHelper.DisplayAnimationId;
            set => directionAnimationHelper.DisplayAnimationId = value;
        }

        [YuzuMember]
        [TangerineGroup("Direction animation")]
        [Obsolete("Yuzu Only")]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
        public string DirectionTopLeftMarkerId
        {
            get => directionAnimationHelper.GetMarkerId(AnimationDirection.TopLeft);
            set => directionAnimationHelper.SetMarkerId(AnimationDirection.TopLeft, value);
        }

        [YuzuMember]
        [TangerineGroup("Direction animation")]
        [Obsolete("Yuzu Only")]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
        public string DirectionTopRightMarkerId
        {
            get => directionAnimationHelper.GetMarkerId(AnimationDirection.TopRight);
            set => directionAnimationHelper.SetMarkerId(AnimationDirection.TopRight, value);
        }

        [YuzuMember]
        [TangerineGroup("Direction animation")]
        [Obsolete("Yuzu Only")]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
        public string DirectionBottomLeftMarkerId
        {
            get => directionAnimationHelper.GetMarkerId(AnimationDirection.BottomLeft);
            set => directionAnimationHelper.SetMarkerId(AnimationDirection.BottomLeft, value);
        }

        [YuzuMember]
        [TangerineGroup("Direction animation")]
        [Obsolete("Yuzu Only")]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
        public string DirectionBottomRightMarkerId
        {
            get => directionAnimationHelper.GetMarkerId(AnimationDirection.BottomRight);
            set => directionAnimationHelper.SetMarkerId(AnimationDirection.BottomRight, value);
        }

        /// <summary>
        /// Size and Scale stretch the widget along its own axes without rotating it. The rotation
        /// variants first turn Size toward the span. The field defaults to Size.
        /// </summary>
        public enum FitTypeEnum
        {
            Size,
            Scale,
            RotationAndSize,
            RotationAndScale
        }

        /// <summary>
        /// The defaults are a start that never resolves, so the start is the owner's position, and
        /// a node reference for the end. They are attached directly rather than through
        /// TrySetTarget, so no OnTargetChanged runs during construction.
        /// </summary>
        public FlyableEntityComponent()
        {
            startTarget = new BaseFlyableEntityTarget();
            endTarget = new NodeFlyableEntityTarget();

            startTarget.OnComponentOwnerChanged(this);
            endTarget.OnComponentOwnerChanged(this);

            // Each direction uses its own enum member name as the key shown for marker lookup.
            directionAnimationHelper = new SelectAnimationsHelper<AnimationDirection>(Owner, new[]
            {
                (AnimationDirection.TopRight, nameof(AnimationDirection.TopRight)),
                (AnimationDirection.TopLeft, nameof(AnimationDirection.TopLeft)),
                (AnimationDirection.BottomRight, nameof(AnimationDirection.BottomRight)),
                (AnimationDirection.BottomLeft, nameof(AnimationDirection.BottomLeft)),
            });
        }

        /// <summary>
        /// Called by NodeFlyableEntityTarget when its referenced node changes, and by TrySetTarget
        /// after a new target is attached.
        /// </summary>
        public void OnTargetChanged()
        {
            OnTargetChangedPartial();
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            // Set before the targets are notified, so a target that sets another target from
            // inside OnBuilt sees the component as built.
            isBuilt = true;

            if (Owner?.AsWidget is { } widget)
            {
                if (TargetingEnabled)
                {
                    widget.Pivot = Vector2.Zero;
                }

                // Pivot animators are removed so that an animation cannot override the zero pivot
                // the layout depends on. The list is copied first because the collection is
                // modified during the loop.
                var animatorsToRemove = widget.Animators.Where(animator => animator.TargetPropertyPath == "Pivot")
                    .ToList();

                foreach (var animator in animatorsToRemove)
                {
                    widget.Animators.Remove(animator);
                }
            }

            StartTarget?.OnBuilt();
            EndTarget?.OnBuilt();
        }

        protected override void OnOwnerChanged(Node oldOwner)
        {
            base.OnOwnerChanged(oldOwner);

            StartTarget?.OnOwnerChanged();
            EndTarget?.OnOwnerChanged();

            // Gives the helper the new owner so its markers are looked up on the current node.
            directionAnimationHelper.OnOwnerChanged(Owner);
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            StartTarget?.OnInGameOwnerChanged();
            EndTarget?.OnInGameOwnerChanged();
        }

        private enum AnimationDirection
        {
            TopRight,
            TopLeft,
            BottomRight,
            BottomLeft
        }

        public IEnumerable<(string Text, object Value)> TangerineListAnimationIds()
        {
            return directionAnimationHelper.TangerineListAnimationIds();
        }

        public IEnumerable<(string Text, object Value)> TangerineListMarkerIds()
        {
            return directionAnimationHelper.TangerineListMarkerIds(false);
        }

        /// <summary>
        /// The old target is detached first: the component link is nulled, then it is told its
        /// owner changed. The new target gets this component before its owner-dependent
        /// notifications, and receives OnBuilt only if this component was already built.
        /// </summary>
        private void TrySetTarget(ref IFlyableEntityTarget flyableEntityTarget, IFlyableEntityTarget value)
        {
            if (flyableEntityTarget == value) return;

            // The current target may be null after a clear; then there is nothing to detach.
            flyableEntityTarget?.OnComponentOwnerChanged(null);
            flyableEntityTarget?.OnOwnerChanged();
            flyableEntityTarget?.OnInGameOwnerChanged();

            flyableEntityTarget = value;

            // Clearing a target returns before OnTargetChanged, so no immediate refresh follows.
            if (flyableEntityTarget == null) return;

            flyableEntityTarget.OnComponentOwnerChanged(this);
            flyableEntityTarget.OnOwnerChanged();
            if (isBuilt) flyableEntityTarget.OnBuilt();
            flyableEntityTarget.OnInGameOwnerChanged();
            OnTargetChanged();
        }

        private void OnTargetChangedPartial()
        {
            // Requests an update with zero elapsed time so the new target takes effect without
            // waiting for the next frame's delta.
            Update(0f);
        }
    }
}
