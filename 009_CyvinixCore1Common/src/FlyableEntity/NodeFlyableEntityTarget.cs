/*
 * Resolves a referenced widget through a reference helper and reports its position in another
 * widget's space. It also acts as a lifecycle provider: consumers registered with it receive the
 * built, owner-changed and in-game notifications that FlyableEntityComponent forwards. Its owner
 * and in-game state come from the attached component, so it has neither while detached. When the
 * helper reports a different target node, the component is told to refresh its layout.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.FlyableEntity
{
    public class NodeFlyableEntityTarget : Animable, IFlyableEntityTarget, ICitronLifeCycleProvider
    {
        /// <summary>
        /// Set through OnComponentOwnerChanged and set to null on detach, after which GetOwner
        /// returns null and IsInGame returns false.
        /// </summary>
        private FlyableEntityComponent ownerComponent;

        private readonly List<ICitronLifeCycleConsumer> citronLifeCycleConsumers = new List<ICitronLifeCycleConsumer>();

        private readonly LimeReferenceHelper<Widget> targetNodeReferenceHelper;

        public NodeFlyableEntityTarget()
        {
            // Both constructors pass OnTargetNodeChanged as the helper's change callback. This one
            // starts with an empty path.
            targetNodeReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Indexed,
                true, false, null, null, null, OnTargetNodeChanged);
        }

        public NodeFlyableEntityTarget(string targetPath, ReferenceTargetPathTypeEnum targetPathType,
            bool parentRelative)
        {
            targetNodeReferenceHelper = new LimeReferenceHelper<Widget>(this, targetPath, targetPathType,
                parentRelative, false, null, null, null, OnTargetNodeChanged);
        }

        public bool TryGetPositionInSpaceOf(Widget space, out Vector2 position)
        {
            var targetNode = targetNodeReferenceHelper.GetFirstOrDefaultInstance()?.AsWidget;

            // The two widgets must share a topmost parent widget. Otherwise they have no common
            // coordinate space, and failure is reported.
            if (targetNode == null || space == null ||
                targetNode.FindTopmostParentWidget() != space.FindTopmostParentWidget())
            {
                position = Vector2.Zero;
                return false;
            }

            var calculatedPosition = targetNode.CalcPositionInSpaceOf(space);

            if (!calculatedPosition.X.IsNumber() || !calculatedPosition.Y.IsNumber())
            {
                position = Vector2.Zero;
                return false;
            }

            position = calculatedPosition;

            return true;
        }

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<Widget> TargetNodeReference
        {
            get => targetNodeReferenceHelper;
            // The field is readonly, so deserialized data is synced into the existing helper,
            // which keeps the change callback wired in the constructor.
            set => targetNodeReferenceHelper.SyncSetWith(value);
        }

        bool ICitronLifeCycleProvider.isOnAnimatedSupported()
        {
            // Animated fields are not offered, and SetAnimatedField throws if called.
            return false;
        }

        void ICitronLifeCycleProvider.RegConsumer(ICitronLifeCycleConsumer consumer)
        {
            // There is no duplicate check: a consumer registered twice receives each notification
            // twice. OnRegistered runs immediately on registration.
            citronLifeCycleConsumers.Add(consumer);
            consumer.OnRegistered(this);
        }

        Node ICitronLifeCycleProvider.GetOwner()
        {
            return ownerComponent?.Owner;
        }

        bool ICitronLifeCycleProvider.IsInGame()
        {
            // Comparing with true turns a missing component or owner into false.
            return ownerComponent?.Owner?.IsInGame() == true;
        }

        bool ICitronLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue)
        {
            throw new System.NotSupportedException();
        }

        void IFlyableEntityTarget.OnBuilt()
        {
            foreach (var generalInvocation in citronLifeCycleConsumers)
            {
                generalInvocation.OnBuilt();
            }
        }

        void IFlyableEntityTarget.OnOwnerChanged()
        {
            foreach (var generalInvocation in citronLifeCycleConsumers)
            {
                generalInvocation.OnOwnerChanged();
            }
        }

        void IFlyableEntityTarget.OnInGameOwnerChanged()
        {
            foreach (var generalInvocation in citronLifeCycleConsumers)
            {
                generalInvocation.OnInGameChanged();
            }
        }

        void IFlyableEntityTarget.OnComponentOwnerChanged(FlyableEntityComponent owner)
        {
            ownerComponent = owner;
        }

        /// <summary>
        /// Forwards a reference change to the attached component, if there is one.
        /// </summary>
        private void OnTargetNodeChanged()
        {
            ownerComponent?.OnTargetChanged();
        }
    }
}
